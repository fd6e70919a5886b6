// Stand-in for NI InstrumentStudio's framework (UI side): only what the Fgen plug-in calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NationalInstruments.Controls;

namespace NationalInstruments.InstrumentFramework.Controls
{
    public enum BooleanControlType { Button, SwitchButton }

    public enum PlotType { Double }

    public enum InstrumentPanelsTierTwoMode { Document }

    public enum InstrumentNotificationPresentationType { ControlLabelAndChannelSelector }

    // Makes a visual of the plug-in's own when the panel shows it.
    public sealed class CustomVisualFactory
    {
        private readonly Func<object> _createVisual;

        public CustomVisualFactory(Func<object> createVisual)
        {
            _createVisual = createVisual;
        }

        public object CreateVisual() => _createVisual();
    }

    public sealed class SettingsPanelRowLayoutInformation
    {
        public SettingsPanelRowLayoutInformation(Style itemsControlStyle, IList<Style> cellStyles = null)
        {
            ItemsControlStyle = itemsControlStyle;
            CellStyles = cellStyles;
        }

        public Style ItemsControlStyle { get; }
        public IList<Style> CellStyles { get; }
    }

    // Which tier two window a settings panel row opens, and on which item.
    public interface ISettingsPanelGroupTierTwoInformation
    {
        string TierTwoIdentifier { get; }
        string ItemName { get; }
        IHelpSource HelpSource { get; }
    }

    public static class SettingsPanelGroupTierTwoInformationFactory
    {
        public static ISettingsPanelGroupTierTwoInformation CreateSettingsPanelTierTwoInformation(string tierTwoIdentifier, string itemName, IHelpSource helpSource)
            => new SettingsPanelGroupTierTwoInformation(tierTwoIdentifier, itemName, helpSource);

        private sealed class SettingsPanelGroupTierTwoInformation : ISettingsPanelGroupTierTwoInformation
        {
            public SettingsPanelGroupTierTwoInformation(string tierTwoIdentifier, string itemName, IHelpSource helpSource)
            {
                TierTwoIdentifier = tierTwoIdentifier;
                ItemName = itemName;
                HelpSource = helpSource;
            }

            public string TierTwoIdentifier { get; }
            public string ItemName { get; }
            public IHelpSource HelpSource { get; }
        }
    }

    // A tier two window: its list of items and title.
    public sealed class InstrumentPanelsTierTwoHostInformation
    {
        public InstrumentPanelsTierTwoHostInformation(IEnumerable<IInstrumentPanelsTierTwoListItem> listItems, InstrumentPanelsTierTwoMode mode, string windowTitle,
            object headerContent, double width, double height, IHelpSource helpSource)
        {
            ListItems = listItems;
            Mode = mode;
            WindowTitle = windowTitle;
            HeaderContent = headerContent;
            Width = width;
            Height = height;
            HelpSource = helpSource;
        }

        public IEnumerable<IInstrumentPanelsTierTwoListItem> ListItems { get; }
        public InstrumentPanelsTierTwoMode Mode { get; }
        public string WindowTitle { get; }
        public object HeaderContent { get; }
        public double Width { get; }
        public double Height { get; }
        public IHelpSource HelpSource { get; }
    }

    public sealed class InstrumentPanelsAuxiliaryTierTwoCommandSource
    {
    }

    public static class InstrumentPanels
    {
        public const double DocumentBorderThickness = 1.0;
    }

    public static class InstrumentPanelsTierTwo
    {
        public static string TierTwoWindowTitleForPins => "Pin Settings";
        public static string TierTwoWindowTitleForChannels => "Channel Settings";
    }

    public static class Constants
    {
        public const string PanelsTierTwoButtonStyle = "PanelsTierTwoButtonStyle";
    }

    // The panels' shared styles and sizes.
    public sealed class InstrumentPanelsResources : ResourceDictionary
    {
        /// <summary>
        /// The three cell styles are empty Style objects with no setters, so a cell given one keeps
        /// its default look, unlike the framework's shared resources, whose styles carry setters;
        /// keys other than these four are never added, and the ResourceDictionary indexer gives
        /// null for them.
        /// </summary>
        private InstrumentPanelsResources()
        {
            this["LeftmostCellStyle"] = new Style();
            this["ZeroMarginCellStyle"] = new Style();
            this["RightmostCellStyle"] = new Style();
            this["TierTwoRowMaxHeight"] = 30.0;
        }

        public static InstrumentPanelsResources Instance { get; } = new InstrumentPanelsResources();
    }

    public static class PlotColors
    {
        private static readonly string[] _colors =
        {
            "#FF2A7FFF", "#FFFF7F2A", "#FF2AD42A", "#FFD42A2A", "#FF9955FF", "#FF8B5A2B",
            "#FFFF66CC", "#FF808080", "#FFBCBD22", "#FF17BECF", "#FFFFD700", "#FF00CED1"
        };

        public static string GetPlotColorStringForIndex(int index) => _colors[((index % _colors.Length) + _colors.Length) % _colors.Length];
    }

    public static class CommandExtensions
    {
        // Raised to make commands ask again whether they can run.
        public static event EventHandler RequerySuggested;

        public static void InvalidateRequerySuggested() => RequerySuggested?.Invoke(null, EventArgs.Empty);
    }

    public static class HelpSourceExtensions
    {
        public static readonly DependencyProperty HelpSourceIdProperty =
            DependencyProperty.RegisterAttached("HelpSourceId", typeof(string), typeof(HelpSourceExtensions));

        public static void SetHelpSourceId(this FrameworkElement element, string helpSourceId) => element.SetValue(HelpSourceIdProperty, helpSourceId);
    }

    public interface IPlotViewModel
    {
        Visibility Visibility { get; set; }
    }

    public sealed class PlotViewModel : BaseViewModel, IPlotViewModel
    {
        private Visibility _visibility;

        public PlotViewModel(LinePlotRenderer plotRenderer, Visibility visibility, AxisDouble verticalAxis, AxisDouble horizontalAxis)
        {
            PlotRenderer = plotRenderer;
            _visibility = visibility;
            VerticalAxis = verticalAxis;
            HorizontalAxis = horizontalAxis;
        }

        public LinePlotRenderer PlotRenderer { get; }
        public AxisDouble VerticalAxis { get; }
        public AxisDouble HorizontalAxis { get; }

        public Visibility Visibility
        {
            get => _visibility;
            set
            {
                _visibility = value;
                NotifyPropertyChanged(nameof(Visibility));
            }
        }
    }

    // A channel in the graph's plot list.
    public interface IPlotVisibilityItemViewModel
    {
        string Name { get; }
        string Alias { get; }
        string PlotColor { get; }
        bool IsPlotItemVisible { get; }
        IBooleanViewModelAttribute PlotVisible { get; }
        string PlotVisibilityGroupLabel { get; }
        bool EnabledInPlotVisibilityList { get; }
        PlotType PlotType { get; }
    }

    public static class PlotRendererUtilities
    {
        public static LinePlotRenderer CreateLinePlotRenderer(string color, double thickness) => new LinePlotRenderer(color, thickness);
    }

    public static class PlotVisibilityTool
    {
        public static Visibility VisibilityForBooleanValue(bool visible) => visible ? Visibility.Visible : Visibility.Collapsed;
    }

    public sealed class ListModeControlColumnParameters
    {
        public ListModeControlColumnParameters(IDoubleArrayAttribute attribute, double[] defaultValues)
        {
            Attribute = attribute;
            DefaultValues = defaultValues;
        }

        public IDoubleArrayAttribute Attribute { get; }
        public double[] DefaultValues { get; }
    }

    // The list mode table: one row per step, one column per list attribute.
    public sealed class ListControlViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly IViewModelAttributeActionList _attributeActionList;

        public ListControlViewModel(IInstrumentViewModel instrumentViewModel, int maximumListLength, int minimumListLength, bool showStepCount,
            string stepHeader, string stepCountLabel, string stepCountHelpSourceId, IList<ListModeControlColumnParameters> columns)
        {
            _instrumentViewModel = instrumentViewModel;
            MaximumListLength = maximumListLength;
            MinimumListLength = minimumListLength;
            ShowStepCount = showStepCount;
            StepHeader = stepHeader;
            StepCountLabel = stepCountLabel;
            StepCountHelpSourceId = stepCountHelpSourceId;
            Columns = columns;
            ImportDataFromFileCommand = new RelayCommand(parameter => ImportDataFromFileDelegate?.Invoke(MaximumListLength));
            PasteFromClipBoardCommand = new RelayCommand(parameter => PasteFromClipBoardDelegate?.Invoke(MaximumListLength));
            _attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            foreach (var column in columns)
                _attributeActionList.Add(column.Attribute, RefreshListItems);
            instrumentViewModel.AddAttributeActionList(_attributeActionList);
        }

        public int MaximumListLength { get; }
        public int MinimumListLength { get; }
        public bool ShowStepCount { get; }
        public string StepHeader { get; }
        public string StepCountLabel { get; }
        public string StepCountHelpSourceId { get; }
        public IList<ListModeControlColumnParameters> Columns { get; }
        public Action<int> ImportDataFromFileDelegate { get; set; }
        public Action<int> PasteFromClipBoardDelegate { get; set; }
        public ICommand ImportDataFromFileCommand { get; }
        public ICommand PasteFromClipBoardCommand { get; }

        // The steps: for each, the value of every column.
        public IReadOnlyList<double[]> ListItems
            => Enumerable.Range(0, Columns.Select(column => column.Attribute.CurrentValue?.Length ?? 0).DefaultIfEmpty(0).Min())
                .Select(step => Columns.Select(column => column.Attribute.CurrentValue[step]).ToArray()).ToList();

        public void RefreshListItems() => NotifyPropertyChanged(nameof(ListItems));

        public void UnregisterAttributeNotificationLists() => _instrumentViewModel.RemoveAttributeActionList(_attributeActionList);
    }

    public class ListControl : UserControl
    {
        /// <summary>
        /// Only sets DataContext and IsHostedInTierTwo: the stub control has no content, so no list
        /// table appears, unlike the framework's list control, which shows the rows of its view
        /// model.
        /// </summary>
        public ListControl(ListControlViewModel viewModel, bool isHostedInTierTwo = false)
        {
            DataContext = viewModel;
            IsHostedInTierTwo = isHostedInTierTwo;
        }

        public bool IsHostedInTierTwo { get; }
    }

    public sealed class PinSelectionHeaderViewModel : BaseViewModel
    {
        public PinSelectionHeaderViewModel(BaseInstrumentPanelsInstrumentViewModel instrumentViewModel)
        {
        }

        public void UpdateForPinAware() => NotifyPropertyChanged(string.Empty);
    }

    /// <summary>
    /// Has no content in this stub, so it draws nothing, unlike the framework's header view, which
    /// shows the pin selection.
    /// </summary>
    public class PinSelectionHeaderView : UserControl
    {
    }
}

namespace NationalInstruments.InstrumentFramework
{
    public class TierOneIndicatorForTierTwoWithLabelsView : UserControl
    {
        private readonly TierOneIndicatorForTierTwoWithLabelsViewModel _viewModel;

        public TierOneIndicatorForTierTwoWithLabelsView(TierOneIndicatorForTierTwoWithLabelsViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
        }

        public void UnregisterAttributeNotificationLists() => _viewModel.UnregisterAttributeNotificationLists();
    }
}

namespace NationalInstruments.InstrumentFramework.Controls.Menu
{
    public interface IMenuItem
    {
        ICommand Command { get; }
        string Label { get; }
        double Weight { get; }
        object CommandParameter { get; }
        bool IsSeparator { get; }
    }

    public static class MenuItemFactory
    {
        public static IMenuItem CreateMenuItem(ICommand command, string label, double weight, object commandParameter)
            => new MenuItem(command, label, weight, commandParameter, false);

        public static IMenuItem CreateSeparator(double weight) => new MenuItem(null, null, weight, null, true);

        private sealed class MenuItem : IMenuItem
        {
            public MenuItem(ICommand command, string label, double weight, object commandParameter, bool isSeparator)
            {
                Command = command;
                Label = label;
                Weight = weight;
                CommandParameter = commandParameter;
                IsSeparator = isSeparator;
            }

            public ICommand Command { get; }
            public string Label { get; }
            public double Weight { get; }
            public object CommandParameter { get; }
            public bool IsSeparator { get; }
        }
    }

    // Collects menu items, ordered by weight.
    public sealed class MenuBuilder
    {
        private readonly List<IMenuItem> _menuItems = new List<IMenuItem>();

        public IEnumerable<IMenuItem> MenuItems => _menuItems.OrderBy(item => item.Weight).ToList();

        public void AddMenu(IMenuItem menuItem) => _menuItems.Add(menuItem);
    }
}

namespace NationalInstruments.Controls
{
    [Flags]
    public enum NumericTextBoxInteractionModes
    {
        None = 0,
        ArrowKeys = 1,
        ButtonClicks = 2,
        TextInput = 4,
        EditText = 8,
        LostFocus = 16,
        Keypad = 32,
        ScrollWheel = 64,
        DefaultChangeOnEdit = ArrowKeys | ButtonClicks | TextInput,
        NumericIncrementAndScroll = ArrowKeys | ButtonClicks | ScrollWheel
    }

    // A graph axis of doubles.
    public class AxisDouble : FrameworkElement
    {
    }

    // How a line plot is drawn.
    public sealed class LinePlotRenderer
    {
        /// <summary>
        /// Stroke is a colour string here, turned into a brush only by the stub Graph, whereas NI's
        /// LinePlotRenderer takes a Brush as its stroke.
        /// </summary>
        public LinePlotRenderer(string stroke, double strokeThickness)
        {
            Stroke = stroke;
            StrokeThickness = strokeThickness;
        }

        public string Stroke { get; }
        public double StrokeThickness { get; }
    }
}

namespace NationalInstruments.Controls.Primitives
{
    // An observable collection that adds and replaces ranges with one notification.
    public class NotifyingCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
                Items.Add(item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void ReplaceRange(int index, int count, IEnumerable<T> items)
        {
            for (var removed = 0; removed < count; removed++)
                Items.RemoveAt(index);
            foreach (var item in items.Reverse())
                Items.Insert(index, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}

namespace NationalInstruments.Controls.Shell
{
    public class ShellButton : Button
    {
    }
}

namespace NationalInstruments.InstrumentFramework.Axis
{
    public enum ScaleKind { Linear, Logarithmic }
}

namespace NationalInstruments
{
    // Samples of an analog waveform.
    public sealed class AnalogWaveform<T>
    {
        private readonly List<T> _samples;

        public AnalogWaveform(int sampleCount)
        {
            _samples = new List<T>(new T[sampleCount]);
        }

        public int SampleCount => _samples.Count;

        public void Append(T[] samples) => _samples.AddRange(samples);

        public T[] GetRawData() => _samples.ToArray();
    }
}
