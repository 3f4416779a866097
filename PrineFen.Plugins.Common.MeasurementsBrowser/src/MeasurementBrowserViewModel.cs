/*
 * Plugin that shows a tree of measurement values read from device registers. SetParameters takes
 * the XML layout from the one parameter whose AdditionalInfo is not blank and deserializes it.
 * Array entries are expanded into plain items, the model is converted into a matching tree of view
 * models, and every parameter view model is collected in document order. Refresh reads all of
 * their registers in one request. On success it updates each value display on the UI thread.
 * ConvertToFile builds a fixed sample layout and writes it out as XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Communicators;
using PrineFen.Interfaces.Configurations;
using PrineFen.Interfaces.Plugins;
using PrineFen.Plugins.Common.MeasurementsBrowser.Model;
using Array = PrineFen.Plugins.Common.MeasurementsBrowser.Model.Array;

namespace PrineFen.Plugins.Common.MeasurementsBrowser
{
    [Export(typeof(IPlugin))]
    public class MeasurementBrowserViewModel : NodeEditorBase
    {
        /// <summary>
        /// Flat list of all parameter view models, in document order, used by Refresh. It stays
        /// null until a layout has been loaded, and Refresh does nothing while it is null.
        /// </summary>
        private List<MeasurementParameterViewModel> measurementParameters;

        [Localizable(true)]
        public MeasurementBrowserViewModel()
        {
            // The command builds a sample tree in memory, serializes it with XmlSerializer and
            // overwrites a fixed file path. It does not touch the loaded Items.
            ConvertToFile = new RelayCommand(
                () =>
                    {
                        var mixParameters = new MeasurementBrowser();
                        var block = new Block();
                        // The Array carries string settings: start 1, step 1, address increment
                        // "0x100" and 4 iterations. Its item is the block built below.
                        mixParameters.Items.Add(
                            new Array
                                {
                                    Var1Start = "1",
                                    Var1Step = "1",
                                    AddressIncrement = "0x100",
                                    Iterations = "4",
                                    Item = block
                                });
                        var channelGroup = new List<Item>
                                         {
                                             new Header
                                                 {
                                                     HorizontalAlignment = HorizontalAlignment.Stretch,
                                                     Size = EHeaderSize.Max,
                                                     Text = Properties.Resources.Channel + " 'var1'"
                                                 }, 
                                                 new MeasurementParameter
                                                     {
                                                         Address = "0018", 
                                                         DataType = "Ushort_b0", 
                                                         Description = Properties.Resources.ChannelOff, 
                                                         HorizontalAlignment = HorizontalAlignment.Right
                                                     }
                                         };
                        block.Items.Add(
                            new StackPanel { HorizontalAlignment = HorizontalAlignment.Stretch, Items = channelGroup });
                        block.Items.Add(
                            new Header
                                {
                                    HorizontalAlignment = HorizontalAlignment.Center, 
                                    Size = EHeaderSize.Middle, 
                                    Text = Properties.Resources.Setpoints
                                });
                        // Adds four groups. Each has a numbered header, a green LED and a white
                        // text box, and the loop index is appended to the descriptions, for
                        // example the resource text followed by "3".
                        for (int i = 1; i <= 4; i++)
                        {
                            var group = new List<Item>
                                            {
                                                new Header { Size = EHeaderSize.Min, Text = i.ToString() }, 
                                                new MeasurementParameter
                                                    {
                                                        Address = "0018", 
                                                        DataType = "Ushort_b4", 
                                                        Description = Properties.Resources.OverSetpoint + i, 
                                                        ViewType = EViewType.GreenLed
                                                    }, 
                                                    new MeasurementParameter
                                                        {
                                                            Address = "0028", 
                                                            DataType = "Float", 
                                                            Description = Properties.Resources.SetPointValue + i, 
                                                            ViewType = EViewType.WhiteTextBox
                                                        }
                                            };
                            block.Items.Add(
                                new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, Items = group });
                        }

                        block.Items.Add(
                            new Header { HorizontalAlignment = HorizontalAlignment.Center, Text = Properties.Resources.Parameter });
                        
                        block.Items.Add(
                            new MeasurementParameter
                                {
                                    Address = "0000",
                                    DataType = "Float",
                                    Description = Properties.Resources.MainParameterValue
                                });
                        
                        block.Items.Add(
                            new Header
                                {
                                    HorizontalAlignment = HorizontalAlignment.Center, Text = Properties.Resources.ConstantCurrent
                                });
                        block.Items.Add(
                            new MeasurementParameter
                                {
                                    Address = "0014", DataType = "Float", Description = Properties.Resources.SensorCurrent
                                });
                        block.Items.Add(
                            new Header
                                {
                                    HorizontalAlignment = HorizontalAlignment.Center, 
                                    Text = Properties.Resources.DacRange
                                });
                        block.Items.Add(
                            new StackPanel
                                {
                                    HorizontalAlignment = HorizontalAlignment.Center, 
                                    Items =
                                        new List<Item>
                                            {
                                                new MeasurementParameter
                                                    {
                                                        Address = "0028", 
                                                        DataType = "Float", 
                                                        ViewType = EViewType.WhiteTextBox
                                                    }, 
                                                    new MeasurementParameter
                                                        {
                                                            Address = "0028", 
                                                            DataType = "Float", 
                                                            ViewType = EViewType.WhiteTextBox
                                                        }
                                            }
                                });
                        // This is the same block instance used as the Array's item, so the
                        // XmlSerializer writes its content in both places.
                        mixParameters.Items.Add(block);
                        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(MeasurementBrowser));
                        var sr = new StringWriter();
                        serializer.Serialize(sr, mixParameters);
                        // WriteAllText replaces any existing file at this path.
                        File.WriteAllText(@"C:\MeasurementBrowser.xml", sr.ToString());
                    });
        }

        /// <summary>
        /// The plugin name is the literal model type name "MeasurementBrowser".
        /// </summary>
        public override string Name => nameof(MeasurementBrowser);

        public ICommand ConvertToFile { get; set; }

        public List<object> Items { get; set; }

        [Localizable(true)]
        public override void SetParameters(IEnumerable<IParameter> parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            // Enumerates the parameters once, so the base call and the Single search below see the
            // same sequence.
            var array = parameter as IParameter[] ?? parameter.ToArray();
            base.SetParameters(array);
            // Single throws if zero or more than one parameter has non-blank AdditionalInfo. It
            // sits outside the try, so that exception reaches the caller instead of the error
            // message. The default namespace attribute is stripped from the XML before it is
            // deserialized.
            var parameterXml = array.Single(x => !string.IsNullOrWhiteSpace(x.AdditionalInfo)).AdditionalInfo
                .Replace(@"xmlns=""http://tempuri.org/PrineFen.xsd""", "");
            try
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(MeasurementBrowser));
                var tr = new StringReader(parameterXml);
                var blockItems = (MeasurementBrowser)serializer.Deserialize(tr);
                // Arrays must be expanded first, because ConvertBlockItemsToViewModels has no case
                // for Array and would drop them.
                var parsed = ParseArrayItems(blockItems.Items);
                Items = ConvertBlockItemsToViewModels(parsed, Host);
                RaisePropertyChanged(nameof(Items));
                // Built only after conversion succeeds. A failure earlier in the try leaves the
                // previous list, or null, in place for Refresh.
                measurementParameters = new List<MeasurementParameterViewModel>();
                GetRecursive(measurementParameters, Items);
            }
            catch (Exception e)
            {
                // The inner exception's message is appended straight after the outer one, so
                // serializer errors show their underlying cause.
                var message = e.Message;
                if (e.InnerException != null)
                {
                    message += e.InnerException.Message;
                }

                Host.VisualController.ShowInfoMessage(
                    new InfoMessageData(
                        $"{Properties.Resources.DeserializationError} {nameof(MeasurementBrowser)}. {message}",
                        EInfoMessageType.Error, EDelayType.Medium));
            }

            // Runs whether or not loading succeeded, so a valid layout gets its first values at
            // once.
            Refresh();
        }

        /// <summary>
        /// Recursively maps model items to view models, keeping their order. Headers, lines,
        /// parameters and blocks each get their own view model, and lines and blocks convert their
        /// children first. Items of any other type are skipped. A parameter with an unknown view
        /// type throws from its constructor.
        /// </summary>
        public static List<object> ConvertBlockItemsToViewModels(List<Item> items, IHostSupervisor hostSupervisor)
        {
            var result = new List<object>();
            foreach (var item in items)
            {
                switch (item)
                {
                    case Header header:
                        result.Add(new HeaderViewModel(header));
                        break;
                    case StackPanel line:
                        var newLine = new LineViewModel(line)
                            {
                                Items = ConvertBlockItemsToViewModels(line.Items, hostSupervisor)
                            };
                        result.Add(newLine);
                        break;
                    case MeasurementParameter param:
                        result.Add(new MeasurementParameterViewModel(param, hostSupervisor));
                        break;
                    case Block block:
                        var newBlock = new BlockViewModel(block)
                            {
                                Items = ConvertBlockItemsToViewModels(block.Items, hostSupervisor)
                            };
                        result.Add(newBlock);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a new list in which each Array is replaced in place by the items from
        /// ParseToBlockItems. Lines and blocks are kept, but their Items are overwritten with the
        /// processed children, so the input model is changed. Items produced by an Array are added
        /// as returned, with no further pass here.
        /// </summary>
        public List<Item> ParseArrayItems(List<Item> blockItems)
        {
            var items = new List<Item>();

            foreach (var item in blockItems)
            {
                switch (item)
                {
                    case Array array:
                        var parsed = array.ParseToBlockItems();
                        items.AddRange(parsed);
                        break;
                    case StackPanel line:
                        line.Items = ParseArrayItems(line.Items);
                        items.Add(line);
                        break;
                    case Block block:
                        block.Items = ParseArrayItems(block.Items);
                        items.Add(block);
                        break;
                    case MeasurementParameter parameter:
                        items.Add(parameter);
                        break;
                    case Header header:
                        items.Add(header);
                        break;
                }
            }

            return items;
        }

        /// <summary>
        /// Depth-first walk that appends parameter view models in document order. It descends into
        /// lines and blocks and ignores headers.
        /// </summary>
        private static void GetRecursive(ICollection<MeasurementParameterViewModel> ret, IEnumerable<object> blockItems)
        {
            foreach (var item in blockItems)
            {
                switch (item)
                {
                    case MeasurementParameterViewModel p:
                        ret.Add(p);
                        break;
                    case LineViewModel line:
                        GetRecursive(ret, line.Items);
                        break;
                    case BlockViewModel block:
                        GetRecursive(ret, block.Items);
                        break;
                }
            }
        }

        public override void Refresh()
        {
            if (measurementParameters == null)
            {
                return;
            }

            // Asks for all registers in one request at normal priority. The callback receives the
            // outcome.
            Host.Communicator.BeginRead(
                measurementParameters.Select(x => x.Register),
                ECommunicatorRequestPriority.Normal,
                result =>
                    {
                        // Failed or unfinished reads are ignored, and the displays keep their
                        // previous values.
                        if (result.State != ECommunicatorRequestState.CompletedWithSuccess)
                        {
                            return;
                        }

                        // The callback may run off the UI thread, so the value views are updated
                        // through the dispatcher because they raise property changes for bindings.
                        Host.VisualController.Dispatcher.BeginInvoke(
                            new Action(() => measurementParameters.ForEach(x => x.ValueView.Update())));
                    });
        }

        protected override ResourceDictionary GetResourceDictionary()
        {
            // Each call creates a new view bound to this view model.
            return new MeasurementsBrowserView(this);
        }
    }
}
