/*
 * Backs the Run button. Its command starts the instrument when the instrument view model says it
 * can start, and stops it otherwise. The command is enabled only when the base check passes and
 * the memento reports a complete configuration. It also exposes run/stop text and an FGen output
 * mode attribute built from the memento.
 */
using System.Windows.Input;
using NationalInstruments.Controls;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>Implements the Run button view-model.</summary>
    internal sealed class RunButtonViewModel : BaseRunButtonViewModel
    {
        #region Fields

        private readonly InstrumentViewModel _instrumentViewModel;

        private string _runStopContent;

        #endregion

        #region Constructors

        public RunButtonViewModel(IInstrumentViewModel instrumentViewModel)
            : base(instrumentViewModel)
        {
            // The cast throws InvalidCastException unless the argument is an InstrumentViewModel,
            // which the members below need.
            _instrumentViewModel = (InstrumentViewModel) instrumentViewModel;
            RunStopCommand = new RelayCommand(RunStopCommandHandler, CanExecuteRunCommandForInstrument);
            _runStopContent = _instrumentViewModel.InstrumentMemento.RunStopContent.CurrentValueAsString;
            FgenMode = _instrumentViewModel.InstrumentMemento.FGenOutputMode.CreateEnumViewModelAttribute(instrumentViewModel.Instrument);
            // This call must follow the FgenMode assignment, since it iterates that attribute's
            // action lists and registers each one with the instrument view model.
            RegisterAttributeActionLists();
        }

        #endregion

        #region Public Members

        public ICommand RunStopCommand { get; private set; }

        public string RunStopContent
        {
            get { return _runStopContent; }

            // Raises a change notification so bound text refreshes. The constructor sets the
            // initial value from the memento on the field, which raises no notification.
            set
            {
                _runStopContent = value;
                NotifyPropertyChanged("RunStopContent");
            }
        }

        public IEnumViewModelAttribute FgenMode { get; }

        #endregion

        #region Handlers

        private void RunStopCommandHandler(object obj)
        {
            if (_instrumentViewModel.CanStartInstrument)
            {
                _instrumentViewModel.Instrument.StartInstrument();
            }
            else
            {
                _instrumentViewModel.Instrument.StopInstrument();
            }
        }

        #endregion

        #region Private Methods

        private void RegisterAttributeActionLists()
        {
            foreach (var updater in FgenMode.CreateViewModelAttributeActionLists())
            {
                _instrumentViewModel.AddAttributeActionList(updater);
            }
        }

        private bool CanExecuteRunCommandForInstrument(object canExecuteParameter)
        {
            return CanExecuteRunCommand(canExecuteParameter) && _instrumentViewModel.InstrumentMemento.IsInstrumentConfigurationComplete.CurrentValue;
        }

        #endregion
    }
}
