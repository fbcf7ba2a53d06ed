/*
 * Developer tool screen that checks translated resource files against the original. The user picks
 * paths to the original resx, the old and translated resource files and an output folder, and
 * selects which rules apply. VerifyTranslation then runs LocalizationTool and fills Results with
 * one item per warning. Results is shown through its default collection view, whose filter keeps
 * items matching the culture and warning-type text filters. The filters and the verification must
 * both call RefreshItemCount, because FilterItemCount is computed and raises no notification by
 * itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Data;
using Caliburn.Micro;
using Microsoft.Win32;
using Tobii.GameHub.Tools.Localization;
using Tobii.GameHub.Tools.Localization.Rules;
using System.Windows.Forms;
using Screen = Caliburn.Micro.Screen;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;

namespace Tobii.GameHub.ViewModels
{
	public class LocalizationToolViewModel : Screen, IGameHubTool
    {
		/// <summary>
		/// Reused across runs: VerifyTranslation clears it rather than replacing it, so the filter
		/// set on its default view stays attached.
		/// </summary>
		public IObservableCollection<LocalizationWarningViewModel> Results { get; private set; } = new BindableCollection<LocalizationWarningViewModel>();
		
		private string _localizationOutputFolder;
		private string _pathToTranslatedResources = @"C:\git\ghub-temp\Source\Tobii.GameHub\Properties";
		private string _pathToOriginalResources = @"C:\old\Resources.resx";
		private string _pathToOldResources = @"C:\old";
		private string _outputFolder = string.Empty;

        public LocalizationToolViewModel(IEnumerable<ILocalizationRule> rules)
        {
			// The filter goes on the view shared by every binding to Results, so filtering never
			// removes items from the collection itself.
			CollectionViewSource.GetDefaultView(Results).Filter = FilterFoReport;
            Rules = new BindableCollection<LocalizationRuleViewModel>(rules.Select(r => new LocalizationRuleViewModel(r)));
            DisplayName = "Localization";
        }
		
		public string LocalizationOutputFolder
		{
			get => _localizationOutputFolder;
			set => Set(ref _localizationOutputFolder, value);
		}

		public string PathToTranslatedResources
		{
			get => _pathToTranslatedResources;
			set => Set(ref _pathToTranslatedResources, value);
		}

        public string PathToOriginalResources
        {
	        get => _pathToOriginalResources;
	        set => Set(ref _pathToOriginalResources, value);
        }

		public string PathToOldResources
		{
			get => _pathToOldResources;
			set => Set(ref _pathToOldResources, value);
		}
		
        public string OutputFolder
        {
	        get => _outputFolder;
	        set => Set(ref _outputFolder, value);
        }

		private string _warningText;
        public string WarningText
        {
	        get => _warningText;
	        set => Set(ref _warningText, value);
        }

        public bool ShowSetSource => false;

        public void RefreshItemCount()
        {
            NotifyOfPropertyChange("FilterItemCount");
        }

        /// <summary>
        /// Shows the filtered count, then the total; e.g. 3 of 10 passing the filters gives "3
        /// (10)". Filtering is applied again here rather than read from the view.
        /// </summary>
        public string FilterItemCount => string.Format("{0}  ({1})", Results.Where(r => FilterFoReport(r)).Count(), Results.Count());

        public void BrowseOldFolder()
        {
	        // A cancelled or empty choice leaves the current path unchanged; the other Browse
	        // methods follow the same pattern.
	        var res = BrowseFolder(PathToOldResources);
	        if(!string.IsNullOrEmpty(res))
	        {
		        PathToOldResources = res;
	        }
		}

        public void BrowseTranslatedFolder()
        {
	        var res = BrowseFolder(PathToTranslatedResources);
	        if (!string.IsNullOrEmpty(res))
	        {
		        PathToTranslatedResources = res;
	        }
        }

        public void BrowseOriginalFile()
        {
	        var res = BrowseResxFile(PathToOriginalResources);
	        if (!string.IsNullOrEmpty(res))
	        {
		        PathToOriginalResources = res;
	        }
		}

        public void BrowseOutputFolder()
        {
	        var res = BrowseFolder(OutputFolder);
	        if (!string.IsNullOrEmpty(res))
	        {
		        OutputFolder = res;
	        }
        }

        public void VerifyTranslation()
        {
            WarningText = String.Empty;
            Results.Clear();

            // A new tool is created for each run, so no state carries over from a previous
            // verification.
            var tool = new LocalizationTool { OutputFolder = OutputFolder };

			var options = new LocalizationOptions
	        {
		        PathToOldResourceFiles = PathToOldResources,
		        PathToOriginalResourceFile = PathToOriginalResources,
		        PathToTranslatedResourceFiles = PathToTranslatedResources,
	        };

	        // Every wrapped rule is passed; each rule's own Enabled flag, toggled through
	        // RuleEnabled, travels with it.
	        var report = tool.Run(options, Rules.Select(r => r.Rule));

            WarningText = tool.Warning;

	        // With a null report, only the tool's warning text is shown and Results stays empty.
	        if (report != null)
	        {
		        Results.AddRange(report.Warnings.Select(w => new LocalizationWarningViewModel(w)));
			}

			RefreshItemCount();
		}

        public IObservableCollection<LocalizationRuleViewModel> Rules { get; private set; }

		private string _cultureFilter;
		private string _warningFilter;

        public string CultureFilter
        {
            get => _cultureFilter;
            set
            {
                Set(ref _cultureFilter, value);
                // Set alone only notifies; the view must be refreshed to rerun FilterFoReport over
                // the existing items.
                CollectionViewSource.GetDefaultView(Results).Refresh();
                RefreshItemCount();
            }
        }

        public string WarningFilter
        {
            get => _warningFilter;
            set
            {
                Set(ref _warningFilter, value);
                CollectionViewSource.GetDefaultView(Results).Refresh();
                RefreshItemCount();
            }
        }

        public string Description => "Tool for testing localization";
        
		private static string BrowseFolder(string initial)
		{
			var dialog = new FolderBrowserDialog();
			dialog.SelectedPath = initial;
			dialog.ShowDialog();
			// SelectedPath is returned whatever the dialog result, so cancelling yields the
			// initial path back.
			return dialog.SelectedPath;
		}

		private static string BrowseResxFile(string initial)
        {
	        var fileDialog = new OpenFileDialog();
	        fileDialog.DefaultExt = ".resx";
	        fileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(initial);
	        var dialogResult = fileDialog.ShowDialog();
			// ShowDialog returns a nullable bool; only an explicit true counts as a choice, and
			// anything else returns empty.
			if(dialogResult.HasValue && dialogResult.Value)
			{
				return fileDialog.FileName;
			}
			return string.Empty;
		}

		public void SetSource()
		{
			try
			{
				// Resolved relative to the current working directory, two levels up; any exception
				// while building the paths puts a message in WarningText instead of propagating.
				var solutionFolder = Path.Combine(Path.GetFullPath(@"..\..\"), @"Source\Tobii.GameHub\Properties");
				PathToOriginalResources = Path.Combine(solutionFolder, "Resources.resx");
				PathToOldResources = solutionFolder;
			}
			catch (Exception)
			{
				WarningText = "Unable to find resx from source";
			}
		}

		private bool FilterFoReport(object obj)
		{
			var report = obj as LocalizationWarningViewModel;
			// Items that aren't warnings always pass. Matching is a case-sensitive substring test:
			// CultureFilter "de" matches "de-DE" but not "DE-de", and an empty filter matches
			// everything.
			if (report == null) return true;
			var hitsLanguage = string.IsNullOrEmpty(CultureFilter) || report.Language.Contains(CultureFilter);
			var hitsWarning = string.IsNullOrEmpty(WarningFilter) || report.Type.Contains(WarningFilter);
			return hitsLanguage && hitsWarning;
		}
	}

	public class LocalizationRuleViewModel : PropertyChangedBase
    {
        private ILocalizationRule _localizationRule;

        public LocalizationRuleViewModel(ILocalizationRule localizationRule)
        {
            _localizationRule = localizationRule;
        }

		/// <summary>
		/// Displays the rule's runtime type name.
		/// </summary>
		public string Name => _localizationRule.GetType().Name;

		public bool RuleEnabled
        {
            get
            {
                return _localizationRule.Enabled;
            }
            set
            {
                _localizationRule.Enabled = value;
                NotifyOfPropertyChange("RuleEnabled");
            }
        }

        public ILocalizationRule Rule => _localizationRule;
	}
}
