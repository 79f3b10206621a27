/*
 * A WPF window whose constructor only loads its XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace NorneTix
{
    public partial class ValidatingDataServiceWizard : Window
    {
        #region Public Interface

        public ValidatingDataServiceWizard()
        {
            // Named elements exist only after this call builds them.
            InitializeComponent();
        }

        #endregion
    }
}
