/*
 * Lets the user compare two firmware versions of a module layout and jump to the parameters or
 * groups that differ. The constructor hands the layout to a FirmwareVersionsComparer, preselects
 * the two highest versions and runs a first comparison. After that, each change of either selected
 * version reruns Compare, which replaces CompareResult and raises change notifications for it and
 * for each visibility property derived from it. The two show commands switch the layout model's
 * selected firmware version to the side where the item belongs, then highlight or select it in the
 * parameter group tree.
 */
using System.Collections.Generic;
using System.Windows;
using PrineFen.ConfigurationFirmwareVersionsComparer;
using PrineFen.Interfaces.Configurations;
using System.Windows.Input;
using PrineFen.Common.MVVM;
using System.Linq;

namespace PrineFen.ViewModel
{
    public class ConfigurationFirmwareVersionsComparerViewModel : ViewModelBase
    {
        #region Constructor =================================================================

        /// <summary>
        /// Needs at least two firmware versions in the layout: after sorting, the entries at
        /// Count-2 and Count-1 are indexed directly, so a layout with one version gives index -1
        /// and throws.
        /// </summary>
        public ConfigurationFirmwareVersionsComparerViewModel(ModuleLayoutViewModel _model,IModuleLayout _configuration)
        {
            configuration = _configuration;
            firmwareVersionsComparer = new FirmwareVersionsComparer();
            firmwareVersionsComparer.SetConfiguration(_configuration);

            ShowParameterCommand = new RelayCommand<IParameter>(p =>
            {
                // A parameter found in NewParameters exists only in the new version, so the new
                // version is selected for display; any other parameter, old-only or changed, is
                // shown under the old version.
                _model.SelectedFirmWareVersion = CompareResult.NewParameters.Find(x=>x==p)==null
                                                                                        ? SelectedOldVersion
                                                                                        : SelectedNewVersion;

                // Matches by the parameter itself; Find returns null when no view model holds p,
                // so p must be present in the tree for ShowAccent to be reached.
                _model.ParameterGroupViewModel.GetAllParameterViewModels(false).Find(x => x.Parameter == p).ShowAccent();
            });

            ShowParameterGroupCommand = new RelayCommand<IParameterGroup>(g =>
            {
                // A group counts as new when at least one new-only parameter belongs to it;
                // otherwise the old version is selected.
                _model.SelectedFirmWareVersion = CompareResult.NewParameters.Find(x=>x.ParameterGroup==g)==null
                                                                                        ? SelectedOldVersion
                                                                                        : SelectedNewVersion;

                // Group view models are matched by TagsPath rather than by reference, and the
                // first group with an equal path is selected.
                _model.ParameterGroupViewModel.GetAllGroupViewModels().Find(x => x.ParameterGroup.TagsPath == g.TagsPath).IsSelected = true;
            });

            Close = new RelayCommand(() =>
            {
                IsOpen = false;
            });

           // ToList makes a separate list, so sorting it ascending by Version leaves the
           // configuration's own sequence untouched; OldVersionsSource and NewVersionsSource still
           // expose that unsorted sequence.
           var versions= _configuration.FirmwareVersions.ToList();
            versions.Sort((x1,x2)=>x1.Version.CompareTo(x2.Version));
            // The backing fields are set directly, not through the properties, so the comparison
            // runs once, by the Compare call below, instead of once per setter. Example: versions
            // ordered a < b < c give old b and new c.
            selectedOldVersion=versions[versions.Count-2];
            selectedNewVersion = versions[versions.Count - 1];

            Compare();

        }

        #endregion Constructor

        #region Properties & fields - Non-Public ----------------------------------------------

        readonly IModuleLayout configuration;
        readonly FirmwareVersionsComparer firmwareVersionsComparer;
        bool isOpen;
        IVersion selectedNewVersion;
        IVersion selectedOldVersion;
        #endregion Properties & fields - Non-Public


        #region Properties & fields - Public -------------------------------------------------

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                isOpen = value;
                RaisePropertyChanged("IsOpen");
            }
        }

        /// <summary>
        /// Both lists are bound to the same sequence, so either side may pick any version,
        /// including the one chosen on the other side.
        /// </summary>
        public IEnumerable<IVersion> OldVersionsSource
        {
            get { return configuration.FirmwareVersions; }
        }

        public IEnumerable<IVersion> NewVersionsSource
        {
            get { return configuration.FirmwareVersions; }
        }

        public IVersion SelectedOldVersion
        {
            get { return selectedOldVersion; }
            set
            {
                selectedOldVersion = value;
                // Compares only when both sides are set, so clearing either selection leaves the
                // previous CompareResult in place.
                if (selectedNewVersion != null && selectedOldVersion != null)
                    Compare();

                // Raised after every change, whether or not a comparison ran, so the view re-reads
                // the new-version list.
                RaisePropertyChanged("NewVersionsSource");
            }
        }

        public IVersion SelectedNewVersion
        {
            get { return selectedNewVersion; }
            set
            {
                selectedNewVersion = value;
                // Same guard as the old-version setter, but no notification is raised here for
                // either version list.
                if (selectedNewVersion == null || selectedOldVersion == null)
                    return;

                Compare();
            }
        }


        /// <summary>
        /// Collapsed both before any result exists and when the list is empty; each of these five
        /// properties is recomputed on every read and announced by Compare.
        /// </summary>
        public Visibility NewCommandsVisibility
        {
            get { return CompareResult != null && CompareResult.NewCommands.Count > 0
                    ? Visibility.Visible
                    : Visibility.Collapsed; }
        }

        public Visibility OldCommandsVisibility
        {
            get { return CompareResult != null && CompareResult.OldCommands.Count > 0
                    ? Visibility.Visible
                    : Visibility.Collapsed; }
        }

        public Visibility NewParametersVisibility
        {
            get { return CompareResult != null && CompareResult.NewParameters.Count > 0
                    ? Visibility.Visible
                    : Visibility.Collapsed; }
        }

        public Visibility OldParametersVisibility
        {
            get { return CompareResult != null && CompareResult.OldParameters.Count > 0
                    ? Visibility.Visible
                    : Visibility.Collapsed; }
        }

        public Visibility ChangedParametersVisibility
        {
            get { return CompareResult != null && CompareResult.ChangedParameters.Count > 0
                    ? Visibility.Visible
                    : Visibility.Collapsed; }
        }

        public ICommand ShowParameterCommand { get; set; }
        public ICommand ShowParameterGroupCommand { get; set; }
        public ICommand Close { get; set; }

        /// <summary>
        /// Replaced as a whole by each Compare call and first set in the constructor, before either
        /// show command can run; both commands read its NewParameters list.
        /// </summary>
        public FirmwareVersionsCompareResult CompareResult { get; private set; }

        #endregion  Properties & fields - Public

        #region Methods - Non-Public ---------------------------------------------------------

        /// <summary>
        /// Reads the selections through the properties; every property derived from CompareResult
        /// has to be raised here, or bound visibilities would keep reflecting the previous result.
        /// </summary>
        void Compare()
        {
            CompareResult = firmwareVersionsComparer.Compare(SelectedOldVersion, SelectedNewVersion);
            RaisePropertyChanged("CompareResult");
            RaisePropertyChanged("ChangedParametersVisibility");
            RaisePropertyChanged("NewCommandsVisibility");
            RaisePropertyChanged("NewParametersVisibility");
            RaisePropertyChanged("OldCommandsVisibility");
            RaisePropertyChanged("OldParametersVisibility");
        }

        #endregion Methods - Non-Public
    }
}
