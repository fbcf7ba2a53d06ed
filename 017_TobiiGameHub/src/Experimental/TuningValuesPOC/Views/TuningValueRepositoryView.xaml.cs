/*
 * Code-behind for the tuning value list view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Tobii.GameHub.Experimental.TuningValuesPOC.Views
{
	public partial class TuningValueRepositoryView : UserControl
	{
		public TuningValueRepositoryView()
		{
			InitializeComponent();
		}
	}
}
