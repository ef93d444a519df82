using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

using Almelix.WinForms.Drawing;

namespace App.WinForms.Internal
{
/// <summary>
/// Modal editor for a StringTranslationList. The dialog changes a clone directly, so the property
/// changes only when the user presses OK.
/// </summary>
internal sealed class StringTranslationEditor: UITypeEditor
{
	/// <summary>
	/// Initializes a new instance of the <see cref="StringTranslationEditor"/> class.
	/// </summary>
	public StringTranslationEditor()
	{
	}
	/// <summary>
	/// Edits the specified value using the editor given by this editor's implementation
	/// of <see cref="UITypeEditor.GetEditStyle()"/>.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
	/// <param name="provider">An <see cref="IServiceProvider"/> that this editor can use to obtain services.</param>
	/// <param name="value">The <see cref="Object"/> to edit.</param>
	/// <returns>The new value of the object. If the value of the object has not changed, this should return
	/// the same object it was passed.</returns>
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		if (context == null || context.Instance == null || provider == null)
		{
			return value;
		}
		IWindowsFormsEditorService service = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
		StringTranslationList translationList;
		if (value == null)
		{
			translationList = new StringTranslationList();
		}
		else
		{
			// If the value is not a StringTranslationList, the as cast gives null and calling
			// Clone throws.
			translationList = (value as StringTranslationList).Clone();
		}
		// Disposing the dialog unhooks its handlers and drops its reference to the list. The list
		// itself stays intact for the OK result.
		using (StringTranslationForm dialog = new StringTranslationForm(translationList))
		{
			DialogResult result;
			if (service == null)
			{
				result = dialog.ShowDialog();
			}
			else
			{
				result = service.ShowDialog(dialog);
			}
			if (result == DialogResult.OK)
			{
				value = translationList;
			}
			else if (value == null)
			{
				translationList.Clear();
			}
		}
		return value;
	}
	/// <summary>
	/// Gets the editor style used by the <see cref="EditValue(ITypeDescriptorContext, IServiceProvider, Object)"/>
	/// method.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
	/// <returns>A value indicating the style of editor used by the <b>EditValue</b> method.</returns>
	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		if (context == null || context.Instance == null)
		{
			return UITypeEditorEditStyle.None;
		}
		return UITypeEditorEditStyle.Modal;
	}
}
}
