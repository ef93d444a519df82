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
/// Modal editor for an ImageTranslationList. It edits a clone, or a new list when the value is
/// null, and keeps it only when the user presses OK.
/// </summary>
internal sealed class ImageTranslationEditor: UITypeEditor
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ImageTranslationEditor"/> class.
	/// </summary>
	public ImageTranslationEditor()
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
		ImageTranslationList translationList;
		if (value == null)
		{
			translationList = new ImageTranslationList();
		}
		else
		{
			// If the value is not an ImageTranslationList, the as cast gives null and calling
			// Clone throws.
			translationList = (value as ImageTranslationList).Clone();
		}
		using (ImageTranslationEditorForm dialog = new ImageTranslationEditorForm(translationList))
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
				// This uses the Clear overload with a true argument. What that argument does is
				// defined by ImageTranslationList.
				translationList.Clear(true);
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
