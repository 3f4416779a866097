/*
 * Shows a measurement as text. The register content at offset 0 is converted with the parameter's
 * data type and format. A null or blank result shows "--,--" instead.
 */
namespace PrineFen.Plugins.Common.MeasurementsBrowser
{
    public class WhiteNumberValueViewModel : UpdatedValue
    {
        private readonly MeasurementParameterViewModel parameter;

        public WhiteNumberValueViewModel(MeasurementParameterViewModel parameter)
        {
            this.parameter = parameter;
            // Shows the "--,--" placeholder until the first successful read.
            Convert(null);
        }

        public string Value { get; private set; }

        public override void Update()
        {
            Convert(
                parameter.DataType.ConvertToString(
                    parameter.DataType.FetchValue(parameter.Register.Content, 0), parameter.Format));
        }

        private void Convert(string value)
        {
            Value = string.IsNullOrWhiteSpace(value) ? "--,--" : value;
            RaisePropertyChanged(nameof(Value));
        }
    }
}
