/*
 * An immutable pair of an operator and its numeric threshold, built by AvailabilityChecker.
 */
namespace PrineFen.ConfigurationFirmwareVersionsComparer
{
    public class CompareRule
    {

        public CompareOperator Operation { get;  }

        public double Value { get; }

        public CompareRule(CompareOperator operation, double value)
        {
            Operation = operation;
            Value = value;
        }
    }
}
