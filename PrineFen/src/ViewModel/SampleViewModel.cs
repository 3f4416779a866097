/*
 * One numbered reading with its value and timestamp; DateTimeString shows the long time without
 * milliseconds.
 */
using System;

namespace PrineFen.ViewModel
{
    public class SampleViewModel
    {
        public int Number { get; set; }
        public double Value { get; set; }
        public DateTime DateTime { get; set; }

        public string DateTimeString
        {
            get { return DateTime.ToLongTimeString(); }
        }
    }
}
