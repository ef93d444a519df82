/*
 * Edits a flags enum property through a drop-down in the property grid. EditValue first checks
 * that a context, instance and provider exist, that the property type carries the attribute named
 * by ArgumentGuard.FlagsAttributeType, and that an editor service is available. If any of these is
 * missing, the value comes back unchanged. Display names come from the property's converter when
 * it offers standard values, or else from the enum's names. The current value is passed as an int
 * to FlagsDropDownList.
 */
namespace Almelix.WinForms.Design
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms.Design;

    using App.WinForms.Internal;


    public sealed class FlagsUITypeEditor : UITypeEditor
    {
        public FlagsUITypeEditor()
        {
        }

        public override Object EditValue(ITypeDescriptorContext context,
            IServiceProvider provider, Object value)
        {
            if (context != null && context.Instance != null && provider != null)
            {
                Type enumType = context.PropertyDescriptor.PropertyType;

                if (!enumType.IsDefined(
                    ArgumentGuard.FlagsAttributeType, false))
                {
                    return value;
                }

                IWindowsFormsEditorService edSvc =
                    (IWindowsFormsEditorService)provider.GetService(
                    typeof(IWindowsFormsEditorService));

                if (edSvc == null)
                {
                    return value;
                }

                TypeConverter tc = context.PropertyDescriptor.Converter;
                String[] names;

                if (tc != null && tc.GetStandardValuesSupported(context))
                {
                    TypeConverter.StandardValuesCollection svc =
                        tc.GetStandardValues(context);
                    int count = svc.Count;
                    names = new String[count];

                    for (int i = 0; i < count; i = checked(i + 1))
                    {
                        names[i] = svc[i].ToString();
                    }
                }
                else
                {
                    names = enumType.GetEnumNames();
                }

                // The list is disposed after the drop-down closes. A canceled drop-down keeps the
                // original value; otherwise the returned int is turned back into the enum type
                // with Enum.ToObject.
                using (FlagsDropDownList ec = new FlagsDropDownList(enumType,
                           names, Convert.ToInt32(value, ArgumentGuard.DefaultCulture)))
                {
                    edSvc.DropDownControl(ec);

                    if (!ec.IsCanceled())
                    {
                        value = Enum.ToObject(enumType, ec.GetValue());
                    }
                }
            }

            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(
            ITypeDescriptorContext context)
        {
            // Drop-down style is offered only when there is an instance to edit, matching the
            // guard in EditValue.
            if (context != null && context.Instance != null)
            {
                return UITypeEditorEditStyle.DropDown;
            }

            return UITypeEditorEditStyle.None;
        }
    }
}
