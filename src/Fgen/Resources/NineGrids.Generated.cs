#pragma warning disable 1591

namespace NationalInstruments.InstrumentFramework.Fgen.Resources {
    using System;
    
    /// <summary>
    ///   Provides programmatic access to various resources.
    /// </summary>
    public class NineGridImages {
        
        #region Member Variables
        
        /// <summary>
        /// These values are const and get compiled into callers, so changing a path requires
        /// rebuilding any code that reads these fields.
        /// </summary>
        public const global::System.String fgen_16x16Source = "resources/ninegridimages/fgen_16x16.xml";
        public const global::System.String fgen_24x24Source = "resources/ninegridimages/fgen_24x24.xml";
        public const global::System.String fgen_255x100Source = "resources/ninegridimages/fgen_255x100.xml";
        public const global::System.String fgen_40x40Source = "resources/ninegridimages/fgen_40x40.xml";

        #endregion Member Variables
        
        #region Constructors
        
        /// <summary>
        /// Only static members; the class is never instantiated.
        /// </summary>
        private NineGridImages() {
        }
        
        #endregion Constructors
        
        #region Properties
        
        /// <summary>
        ///   Looks up a NineGridImages with the specified name and returns that instance.
        /// </summary>
        /// <value> Returns a NineGridData. </value>
        public static global::NationalInstruments.Core.NineGridData? fgen_16x16 {
            get {
                return GetResource(fgen_16x16Source);
            }
        }

        /// <summary>
        ///   Looks up a NineGridImages with the specified name and returns that instance.
        /// </summary>
        /// <value> Returns a NineGridData. </value>
        public static global::NationalInstruments.Core.NineGridData? fgen_24x24 {
            get {
                return GetResource(fgen_24x24Source);
            }
        }

        /// <summary>
        ///   Looks up a NineGridImages with the specified name and returns that instance.
        /// </summary>
        /// <value> Returns a NineGridData. </value>
        public static global::NationalInstruments.Core.NineGridData? fgen_255x100 {
            get {
                return GetResource(fgen_255x100Source);
            }
        }

        /// <summary>
        ///   Looks up a NineGridImages with the specified name and returns that instance.
        /// </summary>
        /// <value> Returns a NineGridData. </value>
        public static global::NationalInstruments.Core.NineGridData? fgen_40x40 {
            get {
                return GetResource(fgen_40x40Source);
            }
        }
        
        #endregion Properties
        
        /// <summary>
        ///   Looks up a NineGridImages with the specified name and returns that instance.
        /// </summary>
        /// <param name="name">
        ///   The name of NineGridImages resource to load.
        /// </param>
        /// <returns> Returns a NineGridData. </returns>
        public static global::NationalInstruments.Core.NineGridData? GetResource(string name) {
            // The URI is built against the assembly that contains NineGridImages, so the name must
            // be one of the xml paths above or another resource in that assembly. A null result
            // from FromUri is returned unchanged.
            var memberInfo = global::NationalInstruments.Core.NineGridData.FromUri(
                global::NationalInstruments.ResourceHelpers.MakeResourceUri(typeof(NineGridImages), name));
            if (memberInfo is null) return null;
            // Both alignments are forced to Stretch on every lookup, overriding whatever FromUri
            // produced, so the grid fills the space it is placed in.
            memberInfo.HorizontalAlignment = global::System.Windows.HorizontalAlignment.Stretch;
            memberInfo.VerticalAlignment = global::System.Windows.VerticalAlignment.Stretch;
            return memberInfo;
        }
    }
}

#pragma warning restore 1591
