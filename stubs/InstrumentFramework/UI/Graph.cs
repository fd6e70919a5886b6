// Stand-in for NI's graph control: draws each waveform of its data source as a line over the vertical range.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Controls;

namespace NationalInstruments.Controls
{
    public class Graph : FrameworkElement
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(nameof(DataSource), typeof(IEnumerable), typeof(Graph),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnSourceChanged));

        public static readonly DependencyProperty PlotsProperty = DependencyProperty.Register(nameof(Plots), typeof(IEnumerable), typeof(Graph),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnSourceChanged));

        public static readonly DependencyProperty VerticalRangeProperty = DependencyProperty.Register(nameof(VerticalRange), typeof(IRange), typeof(Graph),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Graph()
        {
            ClipToBounds = true;
        }

        // The waveforms to draw: AnalogWaveform<double>, one a plot.
        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        // The plots, in the order of the data source: each waveform's colour, thickness and visibility.
        public IEnumerable Plots
        {
            get => (IEnumerable)GetValue(PlotsProperty);
            set => SetValue(PlotsProperty, value);
        }

        public IRange VerticalRange
        {
            get => (IRange)GetValue(VerticalRangeProperty);
            set => SetValue(VerticalRangeProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var range = VerticalRange;
            if (DataSource == null || range == null || range.Maximum <= range.Minimum)
                return;

            foreach (var (waveform, plot) in ShownWaveforms())
            {
                var samples = waveform.GetRawData();
                if (samples.Length < 2)
                    continue;

                var renderer = (plot as PlotViewModel)?.PlotRenderer;
                var brush = renderer?.Stroke == null ? Brushes.Black : (Brush)new BrushConverter().ConvertFromString(renderer.Stroke);
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    for (var i = 0; i < samples.Length; i++)
                    {
                        var point = new Point(i * ActualWidth / (samples.Length - 1), (range.Maximum - samples[i]) / (range.Maximum - range.Minimum) * ActualHeight);
                        if (i == 0)
                            context.BeginFigure(point, false, false);
                        else
                            context.LineTo(point, true, false);
                    }
                }

                drawingContext.DrawGeometry(null, new Pen(brush, renderer?.StrokeThickness ?? 1), geometry);
            }
        }

        // Each waveform with its plot (if any), leaving out those whose plot is hidden.
        private IEnumerable<(AnalogWaveform<double> Waveform, IPlotViewModel Plot)> ShownWaveforms()
        {
            var plots = Plots?.OfType<IPlotViewModel>().ToList();
            // Only AnalogWaveform<double> items are drawn or used for fitting, and other items of
            // DataSource are skipped, whereas NI's graph also plots data such as arrays of
            // numbers.
            return DataSource.OfType<AnalogWaveform<double>>()
                .Select((waveform, index) => (waveform, plots != null && index < plots.Count ? plots[index] : null))
                .Where(pair => pair.Item2 == null || pair.Item2.Visibility == Visibility.Visible);
        }

        // Fits the vertical range to the lowest and highest sample of the shown plots; a flat line gets a range around its value.
        private void FitVerticalRange()
        {
            if (DataSource == null)
                return;
            var samples = ShownWaveforms().SelectMany(shown => shown.Waveform.GetRawData()).ToList();
            if (samples.Count == 0)
                return;
            double minimum = samples.Min(), maximum = samples.Max();
            if (minimum == maximum)
            {
                minimum -= 1.0;
                maximum += 1.0;
            }
            SetCurrentValue(VerticalRangeProperty, new Range<double>(minimum, maximum));
        }

        // Refits and redraws when the waveforms are replaced or a plot is shown or hidden.
        private static void OnSourceChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var graph = (Graph)element;
            if (e.OldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= graph.Redraw;
            if (e.NewValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += graph.Redraw;
            foreach (var plot in (e.OldValue as IEnumerable)?.OfType<INotifyPropertyChanged>() ?? Enumerable.Empty<INotifyPropertyChanged>())
                plot.PropertyChanged -= graph.Redraw;
            foreach (var plot in (e.NewValue as IEnumerable)?.OfType<INotifyPropertyChanged>() ?? Enumerable.Empty<INotifyPropertyChanged>())
                plot.PropertyChanged += graph.Redraw;
            graph.FitVerticalRange();
        }

        private void Redraw(object sender, EventArgs e)
        {
            FitVerticalRange();
            InvalidateVisual();
        }
    }
}
