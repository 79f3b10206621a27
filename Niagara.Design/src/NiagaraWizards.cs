using System;
using System.Runtime.InteropServices;
using System.Windows;
using EnvDTE;
using NorneTix;

namespace Niagara.Design
{
    /// <summary>
    /// This class implements a wizard that shows the ValidatingDataServiceWizard dialog.
    /// </summary>
    [Guid("80A5BEB0-CF8F-43aa-A20F-7348D6F6799F")]
    public class NiagaraWizards : EnvDTE.IDTWizard
    {
        /// <summary>
        /// The Execute method creates a modal WPF dialog and displays it 
        /// as the UI for this wizard.
        /// </summary>
        public void Execute(Object application, IntPtr hwndOwner, ref Object[] contextParams,
	        ref Object[] customParams, ref wizardResult retval)
        {
            // Create the window, defined as a XAML dialog.
            ValidatingDataServiceWizard wizardDialog = new ValidatingDataServiceWizard();

            // Display the window as a modal dialog.
            wizardDialog.ShowDialog();
        }
    }
}
