using System.Collections.Generic;
using System.Windows.Input;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Fgen.Resources;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// This class manages the "fileToLoad" attribute of a Custom Developed Source.
    /// </summary>
    internal sealed class FilePathViewModel : BaseViewModel
    {
        /// <summary>
        /// These dialog filters match GetWaveformFileType: CSV covers both .csv and .txt. None has
        /// no entry.
        /// </summary>
        private static readonly IReadOnlyDictionary<WaveformFileType, string> ExtensionForWaveformFileType =
            new Dictionary<WaveformFileType, string>
            {
                { WaveformFileType.Binary, "*.bin" }, { WaveformFileType.CSV, "*.csv;*.txt" }
            };

        private readonly IInstrumentViewModel instrumentViewModel;
        private readonly IReadOnlyDictionary<string, string> supportedFileExtensions;
        private readonly IList<IViewModelAttributeActionList> attributeActionLists = new List<IViewModelAttributeActionList>();

        private readonly IFilePathAttribute filePath;

        public FilePathViewModel(IInstrumentViewModel instrumentViewModel, IFilePathAttribute fileToLoadFullPath, IReadOnlyDictionary<string, string> supportedFileExtensions)
        {
            this.instrumentViewModel = instrumentViewModel;
            // The path attribute must also implement IStringViewModelAttributeFactory, or this
            // cast throws.
            FilePathViewModelAttribute = ((IStringViewModelAttributeFactory) fileToLoadFullPath).CreateStringViewModelAttribute(this.instrumentViewModel.Instrument);
            this.supportedFileExtensions = supportedFileExtensions;
            filePath = fileToLoadFullPath;
            LoadFileCommand = new RelayCommand(LoadFileCommandHandler);
            // Registration happens on construction. UnregisterAttributeActionLists must be called
            // to detach this view model from the instrument view model.
            RegisterAttributeActionLists();
        }

        /// <summary>
        /// Gets a <see cref="ICommand"/> object that allows the user to
        /// open a file browser dialog and load a new file into the custom developed source.
        /// </summary>
        public ICommand LoadFileCommand { get; }

        /// <summary>
        /// Gets the <see cref="IStringViewModelAttribute"/> associated with the file path attribute.
        /// </summary>
        public IStringViewModelAttribute FilePathViewModelAttribute { get; }

        /// <summary>
        /// Gets a value that specifies whether the file path is valid.
        /// </summary>
        public bool IsPathValid => filePath.IsPathValid;

        /// <summary>
        /// Gets a value that specifies whether the contents of the file path are valid.
        /// </summary>
        public bool IsContentValid => filePath.IsContentValid;

        /// <summary>
        /// Gets the file name from a full file path.
        /// </summary>
        public string FileName => filePath.FileName;

        /// <summary>
        /// Gets a value that specifies whether the user can specify a file path.
        /// The user cannot specify a file path if the filePath attribute is read-only or 
        /// if the source is monitoring an instrument.
        /// </summary>
        public bool SupportsFileSelection => filePath.Access == AttributeAccess.ReadWrite && instrumentViewModel.Instrument.Memento.MonitorMode.CurrentValue == MonitorMode.Passive;

        /// <summary>
        /// Stops the file path view model from receiving attribute values.
        /// </summary>
        public void UnregisterAttributeActionLists()
        {
            foreach (var alist in attributeActionLists)
            {
                // The lists stay in the field after removal.
                instrumentViewModel.RemoveAttributeActionList(alist);
            }
        }

        /// <summary>
        /// This method is called when the commands are executed to browse for a file.
        /// And then it loads the csv file using the full path the user chose in the 
        /// browse dialog.
        /// </summary>
        /// <param name="obj">not used.</param>
        private void LoadFileCommandHandler(object obj)
        {
            var pathForFileToLoad = BrowseForFile();
            // Null means the dialog was cancelled. The path and its dirty state are then left
            // untouched.
            if (pathForFileToLoad != null)
            {
                FilePathViewModelAttribute.CurrentValue = pathForFileToLoad;
                filePath.MarkDirty();
            }
        }

        /// <summary>
        /// Displays a csv file browsing dialog.
        /// </summary>
        private string BrowseForFile()
        {
            // set the initial directory to empty and the default extension to *.csv
            var initialPathToOpenDialogTo = string.Empty;
            // The CSV filter is the default when there is no current path or its type has no
            // filter.
            var defaultExtension = ExtensionForWaveformFileType[WaveformFileType.CSV];

            // if the filePath attribute isn't empty, set the default path of the dialog
            // and the file extension that will be shown.
            if (!string.IsNullOrEmpty(FilePathViewModelAttribute.CurrentValue))
            {
                initialPathToOpenDialogTo = Core.IO.LongPath.GetDirectoryName(FilePathViewModelAttribute.CurrentValue);

                string extensionForCurrentFile;
                // An unrecognized extension maps to None, which has no entry. The lookup then
                // fails and the CSV filter stays; for example, ".dat" opens with the CSV filter.
                if (ExtensionForWaveformFileType.TryGetValue(FileParsingHelper.GetWaveformFileType(FilePathViewModelAttribute.CurrentValue), out extensionForCurrentFile))
                {
                    defaultExtension = extensionForCurrentFile;
                }
            }

            // Have the user browse for the file. If the user does not select a file, null will be returned
            return DialogUtilities.BrowseForFile(Strings.ChooseFile, initialPathToOpenDialogTo, supportedFileExtensions, defaultExtension);
        }

        /// <summary>
        /// SupportsFileSelection depends on both the path attribute's access and the monitor mode,
        /// so changes to either raise it.
        /// </summary>
        private void RegisterAttributeActionLists()
        {
            // Register to receive information about the file path attribute
            attributeActionLists.AddRange(FilePathViewModelAttribute.CreateViewModelAttributeActionLists());

            // Create one action list and add all attributes and implement the UpdateViewModelForAttribute method
            var fileAttributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);

            // add the notifications for the file path
            fileAttributeActionList.AddMany(filePath,
                                                   nameof(IsPathValid),
                                                   nameof(IsContentValid),
                                                   nameof(FileName),
                                                   nameof(SupportsFileSelection));

            // add the notifications for monitor mode
            fileAttributeActionList.AddMany(
                instrumentViewModel.Instrument.Memento.MonitorMode, nameof(SupportsFileSelection));

            // The combined list joins the others before the loop, so every list registered here is
            // one that UnregisterAttributeActionLists later removes.
            attributeActionLists.Add(fileAttributeActionList);
            foreach (var alist in attributeActionLists)
            {
                instrumentViewModel.AddAttributeActionList(alist);
            }
        }
    }
}
