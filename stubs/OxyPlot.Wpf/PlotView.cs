// Stand-in for the PlotView control of the OxyPlot.Wpf package (not served here): a plain WPF element that
// shows the bound OxyPlot.Core PlotModel. It draws lines, polygons and text only; no tracker, zoom or pan.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace OxyPlot.Wpf
{
    public class PlotView : FrameworkElement, IPlotView
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null, ModelChanged));

        // Модель, доступная и из других потоков
        private volatile PlotModel currentModel;

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public PlotModel ActualModel => Model;

        Model IView.ActualModel => Model;

        public IController ActualController => null;

        public OxyRect ClientArea => new OxyRect(0, 0, ActualWidth, ActualHeight);

        private static void ModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (PlotView)d;
            view.currentModel = (PlotModel)e.NewValue;
            if (e.OldValue is PlotModel oldModel && oldModel.PlotView == view)
                ((IPlotModel)oldModel).AttachPlotView(null);
            // Модель одна на представление: шаблон, созданный заново, забирает её у прежнего
            ((IPlotModel)e.NewValue)?.AttachPlotView(null);
            ((IPlotModel)e.NewValue)?.AttachPlotView(view);
            view.InvalidatePlot(true);
        }

        /// <summary>
        /// Модель меняют и из потоков связи: обновляем её сразу, перерисовку отдаём потоку окна
        /// </summary>
        public void InvalidatePlot(bool updateData = true)
        {
            var model = currentModel;
            if (model != null)
            {
                lock (model.SyncRoot)
                {
                    ((IPlotModel)model).Update(updateData);
                }
            }
            Dispatcher.BeginInvoke(new Action(InvalidateVisual));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var model = Model;
            if (model == null || ActualWidth <= 0 || ActualHeight <= 0) return;
            lock (model.SyncRoot)
            {
                ((IPlotModel)model).Render(new DrawingRenderContext(drawingContext), ActualWidth, ActualHeight);
            }
        }

        public void HideTracker() { }

        public void HideZoomRectangle() { }

        public void SetClipboardText(string text) => Clipboard.SetText(text);

        /// <summary>
        /// Does nothing in this stub, whereas OxyPlot.Wpf's PlotView sets the matching mouse
        /// cursor.
        /// </summary>
        public void SetCursorType(CursorType cursorType) { }

        public void ShowTracker(TrackerHitResult trackerHitResult) { }

        public void ShowZoomRectangle(OxyRect rectangle) { }

        /// <summary>
        /// Отрисовка элементов модели в DrawingContext
        /// </summary>
        private class DrawingRenderContext : RenderContextBase
        {
            private readonly DrawingContext dc;
            private bool clipped;

            public DrawingRenderContext(DrawingContext dc)
            {
                this.dc = dc;
                RendersToScreen = true;
            }

            /// <summary>
            /// lineJoin and aliased are ignored in this stub, unlike OxyPlot.Wpf, which sets the
            /// stroke's line join and switches to aliased edges when asked.
            /// </summary>
            public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
            {
                DrawGeometry(points, false, OxyColors.Undefined, stroke, thickness, dashArray);
            }

            public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
            {
                DrawGeometry(points, true, fill, stroke, thickness, dashArray);
            }

            /// <summary>
            /// maxSize is ignored in this stub, so text is never clipped to it, unlike OxyPlot.Wpf,
            /// which clips text that exceeds that size.
            /// </summary>
            public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate,
                OxyPlot.HorizontalAlignment halign, OxyPlot.VerticalAlignment valign, OxySize? maxSize)
            {
                if (string.IsNullOrEmpty(text)) return;
                var formatted = Format(text, fill, fontFamily, fontSize, fontWeight);
                double dx = halign == OxyPlot.HorizontalAlignment.Center ? -formatted.Width / 2 : halign == OxyPlot.HorizontalAlignment.Right ? -formatted.Width : 0;
                double dy = valign == OxyPlot.VerticalAlignment.Middle ? -formatted.Height / 2 : valign == OxyPlot.VerticalAlignment.Bottom ? -formatted.Height : 0;
                dc.PushTransform(new TranslateTransform(p.X, p.Y));
                dc.PushTransform(new RotateTransform(rotate));
                dc.DrawText(formatted, new Point(dx, dy));
                dc.Pop();
                dc.Pop();
            }

            public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
            {
                if (string.IsNullOrEmpty(text)) return OxySize.Empty;
                var formatted = Format(text, OxyColors.Black, fontFamily, fontSize, fontWeight);
                return new OxySize(formatted.Width, formatted.Height);
            }

            public override bool SetClip(OxyRect clippingRect)
            {
                ResetClip();
                dc.PushClip(new RectangleGeometry(new Rect(clippingRect.Left, clippingRect.Top, clippingRect.Width, clippingRect.Height)));
                clipped = true;
                return true;
            }

            public override void ResetClip()
            {
                if (!clipped) return;
                dc.Pop();
                clipped = false;
            }

            private void DrawGeometry(IList<ScreenPoint> points, bool closed, OxyColor fill, OxyColor stroke, double thickness, double[] dashArray)
            {
                if (points.Count < 2) return;
                var geometry = new StreamGeometry();
                using (var ctx = geometry.Open())
                {
                    ctx.BeginFigure(new Point(points[0].X, points[0].Y), closed && fill.IsVisible(), closed);
                    ctx.PolyLineTo(points.Skip(1).Select(x => new Point(x.X, x.Y)).ToList(), true, false);
                }
                geometry.Freeze();
                Pen pen = null;
                if (stroke.IsVisible() && thickness > 0)
                {
                    pen = new Pen(ToBrush(stroke), thickness);
                    if (dashArray != null) pen.DashStyle = new DashStyle(dashArray.Select(x => x / thickness), 0);
                }
                dc.DrawGeometry(fill.IsVisible() ? ToBrush(fill) : null, pen, geometry);
            }

            private static FormattedText Format(string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight)
            {
                var typeface = new Typeface(new FontFamily(fontFamily ?? "Segoe UI"), FontStyles.Normal,
                    FontWeight.FromOpenTypeWeight((int)Math.Max(1, Math.Min(999, fontWeight))), FontStretches.Normal);
                return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize > 0 ? fontSize : 12,
                    ToBrush(fill), 1.0);
            }

            private static Brush ToBrush(OxyColor color) => new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
        }
    }
}
