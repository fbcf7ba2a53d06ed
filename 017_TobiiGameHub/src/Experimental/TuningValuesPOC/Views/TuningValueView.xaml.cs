using System.Windows.Controls;

namespace Tobii.GameHub.Experimental.TuningValuesPOC.Views
{
	/// <summary>
	/// Interaction logic for TuningValueView.xaml
	/// </summary>
	public partial class TuningValueView : UserControl
	{
		public TuningValueView()
		{
			InitializeComponent();
		}
	}
}
