/*
 * Shows a measurement as an indicator brush. Update reads the register content at offset 0,
 * converts it to a string with the parameter's data type and format, and maps that string to a
 * radial brush. "0" gives gray and "1" gives the colour chosen at construction. Anything else,
 * including null before the first read, gives ghost white. Each change raises a notification for
 * Brush.
 */
using System;
using System.Windows.Media;
using PrineFen.Common.Styles;
using PrineFen.Interfaces.Plugins;

namespace PrineFen.Plugins.Common.MeasurementsBrowser
{
    public class BoolValueViewModel : UpdatedValue
    {
        private readonly Color color;

        private readonly IHostSupervisor hostSupervisor;

        private readonly MeasurementParameterViewModel parameter;

        public BoolValueViewModel(MeasurementParameterViewModel parameter, Color color, IHostSupervisor hostSupervisor)
        {
            this.parameter = parameter;
            this.color = color;
            this.hostSupervisor = hostSupervisor;
            // The fields are assigned before this call because ConvertToBrush needs
            // hostSupervisor. Passing null sets the ghost-white brush that is shown until the
            // first successful read.
            Brush = ConvertToBrush(null, this.color);
        }

        public Brush Brush { get; private set; }

        public override void Update()
        {
            Brush = ConvertToBrush(
                parameter.DataType.ConvertToString(
                    parameter.DataType.FetchValue(parameter.Register.Content, 0), parameter.Format),
                color);
            // Brush has a private setter with no notification of its own, so the change is
            // announced here.
            RaisePropertyChanged("Brush");
        }

        private Brush ConvertToBrush(string boolOrNullValue, Color indicatorColor)
        {
            Brush result = null;
            // Dispatcher.Invoke is synchronous, so the brush is created on the UI thread and
            // result is filled in before the method returns it. When Refresh calls Update, it is
            // already on that thread, and the delegate runs inline.
            hostSupervisor.VisualController.Dispatcher.Invoke(
                new Action(
                    () =>
                        {
                            switch (boolOrNullValue)
                            {
                                case "0":
                                    result = IndicatorBrushes.GetGrayRadialBrush();
                                    break;
                                case "1":
                                    // Only red, green and orange have a lit brush.
                                    if (indicatorColor == Colors.Red)
                                    {
                                        result = IndicatorBrushes.GetRedRadialBrush();
                                    }
                                    else if (indicatorColor == Colors.Green)
                                    {
                                        result = IndicatorBrushes.GetGreenRadialBrush();
                                    }
                                    else if (indicatorColor == Colors.Orange)
                                    {
                                        result = IndicatorBrushes.GetOrangeRadialBrush();
                                    }

                                    break;
                                default:
                                    result = IndicatorBrushes.GetGhostWhiteRadialBrush();
                                    break;
                            }
                        }));

            return result;
        }
    }
}
