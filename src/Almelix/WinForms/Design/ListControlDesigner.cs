namespace Almelix.WinForms.Design
{
    using System;
    using System.ComponentModel.Design;

    using Almelix.WinForms.ListControls;
    using App.WinForms.Internal;


    /// <summary>
    /// Designer of the list controls: its one verb opens the settings dialog of the list, as the
    /// designer button on the list does.
    /// </summary>
    internal sealed class ListControlDesigner : ComponentDesigner
    {
        public override DesignerVerbCollection Verbs
        {
            get
            {
                return new DesignerVerbCollection(new DesignerVerb[] {
                    new DesignerVerb(ImageResources.GetString(ResourceKeys.DesignerVerb),
                        new EventHandler(((ListControlBase)Component).OnSettingsVerbClick)) });
            }
        }
    }
}
