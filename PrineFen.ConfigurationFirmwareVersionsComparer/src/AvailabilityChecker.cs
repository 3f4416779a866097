/*
 * Decides whether a numeric value passes a set of threshold rules read from one text string, such
 * as "gte1,5;lt2". The constructor parses the string once into the Rules list. Check then tests a
 * value against every rule, and the value passes only if all of them hold. A null or empty string
 * gives no rules, so every value passes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PrineFen.Interfaces;

namespace PrineFen.ConfigurationFirmwareVersionsComparer
{
    public class AvailabilityChecker : IAvailabilityChecker
    {
        public List<CompareRule> Rules { get; }

        public AvailabilityChecker(string stringRules)
        {
            Rules = new List<CompareRule>();

            if (string.IsNullOrEmpty(stringRules))
                return;

            // Lowercasing makes the operator keywords case-insensitive, and turning commas into
            // dots lets "1,5" parse as 1.5 under the invariant culture.
            var rules = stringRules.ToLower().Replace(',', '.');

            var splitted = rules.Split(';');
            foreach (var rule in splitted)
            {
                // "lte" also contains "lt", so it is excluded here; without this, "lte2" would
                // also produce an Lt rule and fail to parse "e2".
                if (rule.ToLower().Contains("lt") && !rule.ToLower().Contains("lte"))
                    Rules.Add(new CompareRule(CompareOperator.Lt, Convert.ToDouble(rule.Replace("lt", ""), CultureInfo.InvariantCulture)));

                if (rule.ToLower().Contains("lte"))
                    Rules.Add(new CompareRule(CompareOperator.Lte, Convert.ToDouble(rule.Replace("lte", ""), CultureInfo.InvariantCulture)));


                // "gte" contains "gt", so it is excluded for the same reason as "lte" above.
                if (rule.ToLower().Contains("gt") && !rule.ToLower().Contains("gte"))
                    Rules.Add(new CompareRule(CompareOperator.Gt, Convert.ToDouble(rule.Replace("gt", ""), CultureInfo.InvariantCulture)));

                if (rule.ToLower().Contains("gte"))
                    Rules.Add(new CompareRule(CompareOperator.Gte, Convert.ToDouble(rule.Replace("gte", ""), CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>
        /// The rules are joined by AND: the first rule that fails returns false. For example, with
        /// Gte 1.5 and Lt 2, the value 1.8 passes and 2 fails because Lt is exclusive. An empty
        /// rule list returns true.
        /// </summary>
        public bool Check(double value)
        {
            foreach (var rule in Rules)
            {
                switch (rule.Operation)
                {
                    case CompareOperator.Lte:
                        if (value > rule.Value)
                            return false;
                        break;
                    case CompareOperator.Lt:
                        if (value >= rule.Value)
                            return false;
                        break;
                    case CompareOperator.Gte:
                        if (value < rule.Value)
                            return false;
                        break;
                    case CompareOperator.Gt:
                        if (value <= rule.Value)
                            return false;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return true;
        }
    }
}
