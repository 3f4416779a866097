/*
 * Describes a measurement browser layout as an XML-serializable tree of items and expands its
 * repeating parts into plain copies. An Array holds one template item plus counters written as hex
 * or decimal strings; ParseToBlockItems makes one copy per iteration, replacing {var1} to {var3}
 * placeholders in text and shifting numeric addresses by a running offset. Containers are rebuilt
 * through ParseItems, which recurses with the current counter values and offset and calls back
 * into ParseToBlockItems for any nested Array it meets.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace PrineFen.Plugins.Common.MeasurementsBrowser.Model
{
    /// <summary>
    /// XmlInclude names the concrete Item subclasses so XmlSerializer can read and write them
    /// inside List&lt;Item&gt;; a subclass not listed here cannot be serialized through these
    /// lists.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(StackPanel)), XmlInclude(typeof(Header)), XmlInclude(typeof(MeasurementParameter)), XmlInclude(typeof(Block)), XmlInclude(typeof(Array))]
    public class MeasurementBrowser
    {
        public MeasurementBrowser()
        {
            this.Items = new List<Item>();
        }

        public List<Item> Items { get; set; }
    }

    [Serializable]
    public class Block : Item
    {
        public Block()
        {
            this.Items = new List<Item>();
        }

        [XmlAttribute]
        public double MinWidth { get; set; }

        [XmlAttribute]
        public double MaxWidth { get; set; }

        public List<Item> Items { get; set; }
    }

    /// <summary>
    /// Repeats its single Item Iterations times. Every counter is a string, so it may be written in
    /// decimal or as hex with a lowercase 0x prefix.
    /// </summary>
    public class Array : Item
    {
        [XmlAttribute]
        public string Var1Start { get; set; }
        [XmlAttribute]
        public string Var2Start { get; set; }
        [XmlAttribute]
        public string Var3Start { get; set; }
        
        [XmlAttribute]
        public string Var1Step { get; set; }
        [XmlAttribute]
        public string Var2Step { get; set; }
        [XmlAttribute]
        public string Var3Step { get; set; }

        /// <summary>
        /// When present, addresses of measurement parameters become numbers shifted per copy
        /// instead of having placeholders substituted.
        /// </summary>
        [XmlAttribute]
        public string AddressIncrement { get; set; }

        [XmlAttribute]
        public string Iterations { get; set; }

        public Item Item { get; set; }

        /// <summary>
        /// Returns null for a null source. "0x1F" parses as hex to 31 and "12" as decimal to 12. An
        /// empty or malformed string makes int.Parse throw FormatException.
        /// </summary>
        private static int? ParseHexOrDecInt(string source)
        {
            return source != null ? (source.StartsWith("0x") ? int.Parse(source.Substring(2), NumberStyles.AllowHexSpecifier) : (int?)int.Parse(source)) : null;
        }

        /// <summary>
        /// A null counter leaves its placeholder untouched. For example, "Ch {var1}" with var1 = 3
        /// becomes "Ch 3".
        /// </summary>
        private static string ReplaceVariables(string str, int? var1, int? var2, int? var3)
        {
            if (str == null) return null;

            if (var1 != null) str = str.Replace("{var1}", var1.ToString());
            if (var2 != null) str = str.Replace("{var2}", var2.ToString());
            if (var3 != null) str = str.Replace("{var3}", var3.ToString());

            return str;
        }

        /// <summary>
        /// Expands Item into count copies, with the counters advancing by their steps after each
        /// copy. With Iterations "3", Var1Start "1", Var1Step "1" and header text "Ch {var1}", the
        /// result is "Ch 1", "Ch 2", "Ch 3".
        /// </summary>
        public List<Item> ParseToBlockItems()
        {
            // A null count makes every loop condition i < count false, so the result is empty.
            // AddressIncrement is checked for whitespace first because blank text would not parse.
            var count = ParseHexOrDecInt(Iterations);
            var addressIncrement = (!string.IsNullOrWhiteSpace(AddressIncrement) ? ParseHexOrDecInt(AddressIncrement) : null);

            // Arithmetic on int? is lifted: if a start is set but its step is null, the counter
            // becomes null after the first copy, and later copies keep the placeholder.
            int? currentVar1Step = ParseHexOrDecInt(Var1Step),
                currentVar2Step = ParseHexOrDecInt(Var2Step),
                currentVar3Step = ParseHexOrDecInt(Var3Step);
            int? currentVar1Start = ParseHexOrDecInt(Var1Start),
                currentVar2Start = ParseHexOrDecInt(Var2Start),
                currentVar3Start = ParseHexOrDecInt(Var3Start);

            var result = new List<Item>();

            if (Item is Header)
            {
                Header headerItem = (Header)Item;

                for (var i = 0; i < count; i++)
                {
                    var item = (Header)headerItem.Clone();
                    item.Text = ReplaceVariables(headerItem.Text, currentVar1Start, currentVar2Start, currentVar3Start);

                    result.Add(item);

                    currentVar1Start = currentVar1Start + currentVar1Step;
                    currentVar2Start = currentVar2Start + currentVar2Step;
                    currentVar3Start = currentVar3Start + currentVar3Step;
                }
            }
            else if (Item is MeasurementParameter)
            {
                // The offset for the copy being built; it starts at 0, so the first copy keeps its
                // base address.
                int currentAddressIncrement = 0;

                MeasurementParameter measurementParameterItem = (MeasurementParameter)Item;

                for (var i = 0; i < count; i++)
                {
                    var item = (MeasurementParameter)measurementParameterItem.Clone();
                    item.DataType = ReplaceVariables(measurementParameterItem.DataType, currentVar1Start, currentVar2Start, currentVar3Start);
                    item.Description = ReplaceVariables(measurementParameterItem.Description, currentVar1Start, currentVar2Start, currentVar3Start);

                    if (addressIncrement == null)
                    {
                        item.Address = ReplaceVariables(measurementParameterItem.Address, currentVar1Start, currentVar2Start, currentVar3Start);
                    }
                    else
                    {
                        // In this branch the address is parsed from the cloned template, not from
                        // substituted text, and written back in decimal. Address "0x100" with
                        // increment "0x10" gives "256", "272", "288". A null address stays null
                        // through the sum, and ToString then returns an empty string.
                        item.Address = (ParseHexOrDecInt(item.Address) + currentAddressIncrement).ToString();
                        currentAddressIncrement += addressIncrement.Value;
                    }

                    result.Add(item);

                    currentVar1Start = currentVar1Start + currentVar1Step;
                    currentVar2Start = currentVar2Start + currentVar2Step;
                    currentVar3Start = currentVar3Start + currentVar3Step;
                }
            }
            else if (Item is Block)
            {
                Block blockItem = (Block)Item;
                // Stays null when no increment is set, which sends nested parameters down the
                // placeholder path in ParseItems.
                int? currentAddressIncrement = (addressIncrement == null ? null : (int?)0);

                for (var i = 0; i < count; i++)
                {
                    var item = new Block()
                    {
                        HorizontalAlignment = blockItem.HorizontalAlignment,
                        MinWidth = blockItem.MinWidth,
                        MaxWidth = blockItem.MaxWidth,
                        Items = ParseItems(blockItem.Items, currentVar1Start, currentVar2Start, currentVar3Start, currentAddressIncrement),
                    };

                    if (addressIncrement != null)
                        currentAddressIncrement += addressIncrement;

                    result.Add(item);

                    currentVar1Start = currentVar1Start + currentVar1Step;
                    currentVar2Start = currentVar2Start + currentVar2Step;
                    currentVar3Start = currentVar3Start + currentVar3Step;
                }
            }
            else if (Item is Array)
            {
                // Each pass expands the inner array through ParseItems and flattens its output
                // with AddRange instead of wrapping it in a container.
                int? currentAddressIncrement = (addressIncrement == null ? null : (int?)0);

                for (var i = 0; i < count; i++)
                {
                    result.AddRange(ParseItems(new List<Item> { Item }, currentVar1Start, currentVar2Start, currentVar3Start, currentAddressIncrement));

                    if (addressIncrement != null)
                        currentAddressIncrement += addressIncrement;

                    currentVar1Start = currentVar1Start + currentVar1Step;
                    currentVar2Start = currentVar2Start + currentVar2Step;
                    currentVar3Start = currentVar3Start + currentVar3Step;
                }
            }
            else if (Item is StackPanel)
            {
                StackPanel blockItem = (StackPanel)Item;
                int? currentAddressIncrement = (addressIncrement == null ? null : (int?)0);

                for (var i = 0; i < count; i++)
                {
                    // StackPanel has no Clone, so a new one is built here from the template's
                    // layout properties and freshly expanded children.
                    var item = new StackPanel()
                    {
                        HorizontalAlignment = blockItem.HorizontalAlignment,
                        Orientation = blockItem.Orientation,
                        Items = ParseItems(blockItem.Items, currentVar1Start, currentVar2Start, currentVar3Start, currentAddressIncrement),
                    };

                    if (addressIncrement != null)
                        currentAddressIncrement += addressIncrement;

                    result.Add(item);

                    currentVar1Start = currentVar1Start + currentVar1Step;
                    currentVar2Start = currentVar2Start + currentVar2Step;
                    currentVar3Start = currentVar3Start + currentVar3Step;
                }
            }

            return result;
        }

        /// <summary>
        /// Copies a list of items with the given counter values substituted. Containers are rebuilt
        /// recursively with the same values and offset. A non-null currentAddressIncrement is added
        /// to each parameter's numeric address instead of substituting placeholders in it.
        /// </summary>
        public List<Item> ParseItems(List<Item> blockItems, int? var1, int? var2, int? var3, int? currentAddressIncrement = null)
        {
            var result = new List<Item>();

            foreach (var item in blockItems)
            {
                if (item is Header)
                {
                    var newItem = (Header)((Header)item).Clone();
                    newItem.Text = ReplaceVariables(((Header)item).Text, var1, var2, var3);

                    result.Add(newItem);
                }
                else if (item is MeasurementParameter)
                {
                    var newItem = (MeasurementParameter)((MeasurementParameter)item).Clone();
                    newItem.DataType = ReplaceVariables(((MeasurementParameter)item).DataType, var1, var2, var3);
                    newItem.Description = ReplaceVariables(((MeasurementParameter)item).Description, var1, var2, var3);

                    if (currentAddressIncrement == null)
                    {
                        newItem.Address = ReplaceVariables(((MeasurementParameter)item).Address, var1, var2, var3);
                    }
                    else
                    {
                        // Address "0x20" with offset 8 becomes "40", written in decimal.
                        newItem.Address = (ParseHexOrDecInt(newItem.Address) + currentAddressIncrement).ToString();
                    }

                    result.Add(newItem);
                }
                else if (item is StackPanel)
                {
                    var newItem = new StackPanel()
                    {
                        Orientation = ((StackPanel)item).Orientation,
                        HorizontalAlignment = ((StackPanel)item).HorizontalAlignment,
                        Items = ParseItems(((StackPanel)item).Items, var1, var2, var3, currentAddressIncrement),
                    };

                    result.Add(newItem);
                }
                else if (item is Block)
                {
                    var newItem = new Block()
                    {
                        HorizontalAlignment = ((Block)item).HorizontalAlignment,
                        MinWidth = ((Block)item).MinWidth,
                        MaxWidth = ((Block)item).MaxWidth,
                        Items = ParseItems(((Block)item).Items, var1, var2, var3, currentAddressIncrement),
                    };

                    result.Add(newItem);
                }
                else if (item is Array)
                {
                    // The nested array is expanded with its own counters first. Its output is then
                    // passed through again, so placeholders it left unresolved take the outer
                    // values, and its numeric addresses also get the outer offset added.
                    result.AddRange(ParseItems(((Array)item).ParseToBlockItems(), var1, var2, var3, currentAddressIncrement));
                }
            }

            return result;
        }
    }

    /// <summary>
    /// The common base of every layout node. It holds only alignment, and the concrete types decide
    /// what else is copied during expansion.
    /// </summary>
    public abstract class Item
    {
        [XmlAttribute]
        public HorizontalAlignment HorizontalAlignment { get; set; }
    }

    [Serializable]
    public class StackPanel : Item
    {
        [XmlAttribute]
        public Orientation Orientation { get; set; }

        public List<Item> Items { get; set; }
    }

    [Serializable]
    public class Header : Item, ICloneable
    {
        [XmlAttribute]
        public string Text { get; set; }

        [XmlAttribute]
        public EHeaderSize Size { get; set; }

        /// <summary>
        /// Copies every property, so an expanded copy differs from the template only in the fields
        /// that are then replaced.
        /// </summary>
        public object Clone()
        {
            return new Header()
            {
                Text = this.Text,
                Size = this.Size,
                HorizontalAlignment = this.HorizontalAlignment
            };
        }
    }

    [Serializable]
    public class MeasurementParameter : Item, ICloneable
    {
        [XmlAttribute]
        public string Description { get; set; }

        [XmlAttribute]
        public string DataType { get; set; }

        [XmlAttribute]
        public string Format { get; set; }

        [XmlAttribute]
        public string Address { get; set; }

        [XmlAttribute]
        public EViewType ViewType { get; set; }

        /// <summary>
        /// Copies all six properties. The expansion code then overwrites DataType, Description and
        /// Address on the copy.
        /// </summary>
        public object Clone()
        {
            return new MeasurementParameter()
            {
                Address = this.Address,
                Format = this.Format,
                DataType = this.DataType,
                Description = this.Description,
                ViewType = this.ViewType,
                HorizontalAlignment = this.HorizontalAlignment
            };
        }
    }

    /// <summary>
    /// Middle is the first member, value 0, so it is what a Header gets when Size is never set.
    /// </summary>
    public enum EHeaderSize
    {
        Middle,
        Min,
        Max
    }

    public enum EViewType
    {
        BlackTextBox,
        WhiteTextBox,
        RedLed,
        OrangeLed,
        GreenLed
    }

    public enum EAlignment
    {
        Center,
        Left,
        Right
    }
}
