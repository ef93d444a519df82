using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Almelix.WinForms.Common;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
/// <summary>
/// Modal editor for the listed cloneable style types. It edits a clone, or a fresh instance when
/// the value is null, and assigns that only when the user presses OK.
/// </summary>
internal sealed class CloneableValueEditor: UITypeEditor
{
	/// <summary>
	/// Initializes a new instance of the <see cref="CloneableValueEditor"/> class.
	/// </summary>
	public CloneableValueEditor()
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
		// This assumes PropertyDescriptor is not null whenever Instance is set.
		PropertyDescriptor pd = context.PropertyDescriptor;
		Type propertyType = pd.PropertyType;
		if (!typeof(ICloneable).IsAssignableFrom(propertyType))
		{
			return value;
		}
		IWindowsFormsEditorService service = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
		ICloneable cellStyle = null;
		if (value != null)
		{
			// The dialog works on the clone, so pressing Cancel leaves the original value
			// unchanged.
			cellStyle = (value as ICloneable).Clone() as ICloneable;
		}

		CloneableEditorForm dialog;
		DialogResult result;
		if (propertyType == typeof(DisplayStyle))
		{
			if (value == null)
			{
				cellStyle = new DisplayStyle();
			}
			// The last two arguments are passed to the dialog unchanged. Their meaning is defined
			// by CloneableEditorForm.
			dialog = new CloneableEditorForm(cellStyle, string.Format(ArgumentGuard.Culture, ImageResources.GetString(ResourceKeys.EditorTitle), pd.Name), false, 8);
		}
		else if (propertyType == typeof(CellButton))
		{
			if (value == null)
			{
				cellStyle = new CellButton();
			}
			dialog = new CloneableEditorForm(cellStyle, string.Format(ArgumentGuard.Culture, ImageResources.GetString(ResourceKeys.EditorTitle), pd.Name), false, 8);
		}
		else if (propertyType == typeof(ListGroupHeaderSettings))
		{
			if (value == null)
			{
				cellStyle = new ListGroupHeaderSettings();
			}
			dialog = new CloneableEditorForm(cellStyle, string.Format(ArgumentGuard.Culture, ImageResources.GetString(ResourceKeys.EditorTitle), pd.Name), true, 14);
		}
		else if (propertyType == typeof(HeaderButton))
		{
			if (value == null)
			{
				cellStyle = new HeaderButton();
			}
			dialog = new CloneableEditorForm(cellStyle, string.Format(ArgumentGuard.Culture, ImageResources.GetString(ResourceKeys.EditorTitle), pd.Name), true, 8);
		}
		else if (propertyType == typeof(HeaderFilterButton))
		{
			if (value == null)
			{
				cellStyle = new HeaderFilterButton();
			}
			dialog = new CloneableEditorForm(cellStyle, string.Format(ArgumentGuard.Culture, ImageResources.GetString(ResourceKeys.EditorTitle), pd.Name), true, 12);
		}
		else if (propertyType == typeof(HeaderFilterBySelectionButton))
		{
			if (value == null)
			{
				cellStyle = new HeaderFilterBySelectionButton();
			}
			dialog = new CloneableEditorForm(cellStyle, string.Format(ArgumentGuard.Culture, ImageResources.GetString(ResourceKeys.EditorTitle), pd.Name), true, 8);
		}
		else if (propertyType == typeof(ShowHideButton))
		{
			if (value == null)
			{
				cellStyle = new ShowHideButton();
			}
			dialog = new CloneableEditorForm(cellStyle, string.Format(ArgumentGuard.Culture, ImageResources.GetString(ResourceKeys.EditorTitle), pd.Name), true, 12);
		}
		else
		{
			// Property types not listed above are returned unchanged and no dialog is shown.
			return value;
		}
		// Outside a designer host there is no editor service, so the dialog is shown as a plain
		// modal form.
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
			value = cellStyle;
		}
		// This is not in a finally block, so if ShowDialog throws, the dialog is not disposed.
		dialog.Dispose();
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
