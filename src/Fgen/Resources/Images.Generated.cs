#pragma warning disable 1591

namespace NationalInstruments.InstrumentFramework.Fgen.Resources {
    
    
    /// <summary>
    ///   Contains references to various image resources.
    /// </summary>
    public class Images {
        
        /// <summary>
        /// These paths are const, so their values are copied into calling assemblies at compile
        /// time; renaming an image file means rebuilding those callers too. Each property returns
        /// null when its file is not found.
        /// </summary>
        public const string dcvoltage_16x16Source = @"resources/images/dcvoltage_16x16.png";
        /// <summary>
        ///   Looks up a localized string similar to resources/images/dcvoltage_16x16.png, Gets the dcvoltage_16x16 image instance..
        /// </summary>
        /// <value> Returns a BitmapImage. </value>
        public static global::System.Windows.Media.Imaging.BitmapImage? dcvoltage_16x16 {
            get {
                return GetResource(dcvoltage_16x16Source);
            }
        }
        
        public const string fgen_16x16Source = @"resources/images/fgen_16x16.png";
        /// <summary>
        ///   Looks up a localized string similar to resources/images/fgen_16x16.png, Gets the fgen_16x16 image instance..
        /// </summary>
        /// <value> Returns a BitmapImage. </value>
        public static global::System.Windows.Media.Imaging.BitmapImage? fgen_16x16 {
            get {
                return GetResource(fgen_16x16Source);
            }
        }
        
        public const string fgen_32x32Source = @"resources/images/fgen_32x32.png";
        /// <summary>
        ///   Looks up a localized string similar to resources/images/fgen_32x32.png, Gets the fgen_32x32 image instance..
        /// </summary>
        /// <value> Returns a BitmapImage. </value>
        public static global::System.Windows.Media.Imaging.BitmapImage? fgen_32x32 {
            get {
                return GetResource(fgen_32x32Source);
            }
        }
        
        public const string invertedsawtooth_16x16Source = @"resources/images/invertedsawtooth_16x16.png";
        /// <summary>
        ///   Looks up a localized string similar to resources/images/invertedsawtooth_16x16.png, Gets the invertedsawtooth_16x16 image instance..
        /// </summary>
        /// <value> Returns a BitmapImage. </value>
        public static global::System.Windows.Media.Imaging.BitmapImage? invertedsawtooth_16x16 {
            get {
                return GetResource(invertedsawtooth_16x16Source);
            }
        }
        
        public const string noise_16x16Source = @"resources/images/noise_16x16.png";
        /// <summary>
        ///   Looks up a localized string similar to resources/images/noise_16x16.png, Gets the noise_16x16 image instance..
        /// </summary>
        /// <value> Returns a BitmapImage. </value>
        public static global::System.Windows.Media.Imaging.BitmapImage? noise_16x16 {
            get {
                return GetResource(noise_16x16Source);
            }
        }
        
        public const string sawtooth_16x16Source = @"resources/images/sawtooth_16x16.png";
        /// <summary>
        ///   Looks up a localized string similar to resources/images/sawtooth_16x16.png, Gets the sawtooth_16x16 image instance..
        /// </summary>
        /// <value> Returns a BitmapImage. </value>
        public static global::System.Windows.Media.Imaging.BitmapImage? sawtooth_16x16 {
            get {
                return GetResource(sawtooth_16x16Source);
            }
        }
        
        public const string sinewave_16x16Source = @"resources/images/sinewave_16x16.png";
        /// <summary>
        ///   Looks up a localized string similar to resources/images/sinewave_16x16.png, Gets the sinewave_16x16 image instance..
        /// </summary>
        /// <value> Returns a BitmapImage. </value>
        public static global::System.Windows.Media.Imaging.BitmapImage? sinewave_16x16 {
            get {
                return GetResource(sinewave_16x16Source);
            }
        }
        
        public const string squarewave_16x16Source = @"resources/images/squarewave_16x16.png";
        /// <summary>
        ///   Looks up a localized string similar to resources/images/squarewave_16x16.png, Gets the squarewave_16x16 image instance..
        /// </summary>
        /// <value> Returns a BitmapImage. </value>
        public static global::System.Windows.Media.Imaging.BitmapImage? squarewave_16x16 {
            get {
                return GetResource(squarewave_16x16Source);
            }
        }
        
        public const string trianglewave_16x16Source = @"resources/images/trianglewave_16x16.png";
        /// <summary>
        ///   Looks up a localized string similar to resources/images/trianglewave_16x16.png, Gets the trianglewave_16x16 image instance..
        /// </summary>
        /// <value> Returns a BitmapImage. </value>
        public static global::System.Windows.Media.Imaging.BitmapImage? trianglewave_16x16 {
            get {
                return GetResource(trianglewave_16x16Source);
            }
        }
        
        public const string userdefined_16x16Source = @"resources/images/userdefined_16x16.png";
        /// <summary>
        ///   Looks up a localized string similar to resources/images/userdefined_16x16.png, Gets the userdefined_16x16 image instance..
        /// </summary>
        /// <value> Returns a BitmapImage. </value>
        public static global::System.Windows.Media.Imaging.BitmapImage? userdefined_16x16 {
            get {
                return GetResource(userdefined_16x16Source);
            }
        }
        
        /// <summary>
        /// All members are static, so the class is never instantiated.
        /// </summary>
        private Images() {
        }
        
        /// <summary>
        /// Loader shared by every image property. The name is resolved against the assembly that
        /// holds Images, so it must match a resource compiled into that assembly. Every call
        /// decodes a new bitmap and nothing is cached, so callers that redraw often should keep the
        /// result.
        /// </summary>
        public static global::System.Windows.Media.Imaging.BitmapImage? GetResource(string name) {
            global::System.Windows.Resources.StreamResourceInfo streamInfo;
            try {
            #pragma warning disable 0618
                // Warning 0618 is turned off only around this statement because it uses a member
                // marked obsolete. Keep the restore right after it so other obsolete uses still
                // warn.
                streamInfo = global::System.Windows.Application.GetResourceStream(
                    global::NationalInstruments.ResourceHelpers.MakeResourceUri(typeof(Images), name));
            #pragma warning restore 0618
            } catch (global::System.IO.IOException) {
                return null;
            }
            var memberInfo = new global::System.Windows.Media.Imaging.BitmapImage();
            // StreamSource must be set between BeginInit and EndInit, because EndInit is where the
            // image is built from the stream.
            memberInfo.BeginInit();
            memberInfo.StreamSource = streamInfo.Stream;
            memberInfo.EndInit();
            // Freezing makes the bitmap read-only so other threads can use it; setting any
            // property on it afterwards throws.
            memberInfo.Freeze();
            return memberInfo;
        }
    }
}

#pragma warning restore 1591
