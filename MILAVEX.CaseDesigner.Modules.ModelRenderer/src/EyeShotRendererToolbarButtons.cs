/*
 * Builds a bottom-right Eyeshot toolbar of six view buttons and turns their clicks into camera
 * views. CreateViewToolBar takes the renderer from the viewport's parent and pairs each view name
 * with a default and a hover image. Each button gets that name as its Name and tooltip. A click
 * parses the sender's Name into a CaseView, and SetEyeShotView maps that value to an Eyeshot
 * viewType on the stored renderer, so CreateViewToolBar has to run before any click arrives.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using MILAVEX.CaseDesigner.Models;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{
    public class EyeShotRendererToolbarButtons
    {
        #region Fields

        /// <summary>
        /// Holds the created buttons; a non-empty list marks the toolbar as already built.
        /// </summary>
        private readonly ObservableCollection<ToolBarButton> _buttons = new();
        private IEyeShotRenderer _model;
        #endregion

        #region Create ViewBar        
        public void CreateViewToolBar(Viewport viewport)
        {
            // A second call returns here, so one instance adds at most one toolbar and never
            // attaches the click handler twice.
            if (_buttons.Count > 0)
            {
                return;
            }

            // Stops early when the viewport is not hosted in an IEyeShotRenderer, because the
            // click path depends on _model.
            _model = viewport.Parent as IEyeShotRenderer ?? throw new ApplicationException("viewport.Parent does not implement IEyeShotRenderer Interface");

            var buttonImages = new Dictionary<string, (System.Windows.Media.Imaging.BitmapImage Default, System.Windows.Media.Imaging.BitmapImage Hover)>
            {
                { "Front", (Default: ResourceHelpers.ImageFromResource("Front_32.png"), Hover: ResourceHelpers.ImageFromResource("Front_hover_32.png")) },
                { "Back", (Default: ResourceHelpers.ImageFromResource("Back_32.png"), Hover:  ResourceHelpers.ImageFromResource("Back_hover_32.png")) },
                { "Left", (Default: ResourceHelpers.ImageFromResource("Left_32.png"), Hover:  ResourceHelpers.ImageFromResource("Left_hover_32.png")) },
                { "Right", (Default: ResourceHelpers.ImageFromResource("Right_32.png"), Hover: ResourceHelpers.ImageFromResource("Right_hover_32.png")) },
                { "Top", (Default: ResourceHelpers.ImageFromResource("Top_32.png"), Hover: ResourceHelpers.ImageFromResource("Top_hover_32.png")) },
                { "Bottom", (Default: ResourceHelpers.ImageFromResource("Bottom_32.png"), Hover:  ResourceHelpers.ImageFromResource("Bottom_hover_32.png")) }
            };
 
            // Each dictionary key becomes both the button Name and the text the click handler
            // parses as a CaseView member name, and the pressed image reuses the hover image.
            foreach (var button in buttonImages.Select(buttonImage => new ToolBarButton
            {
                Image = buttonImage.Value.Default,
                HoverImage = buttonImage.Value.Hover,
                DownImage = buttonImage.Value.Hover,
                Name = buttonImage.Key,
                StyleMode = ToolBarButton.styleType.FlatWhenNotHovering,
                ToolTipText = buttonImage.Key
            }))
            {
                button.Click += ViewToolBarButtonClickEventHandler;
                _buttons.Add(button);
            }

            viewport.ToolBars.Add(new ToolBar(ToolBar.positionType.BottomRight, false, _buttons, 10, 5, System.Drawing.Color.White, 4, System.Drawing.Color.Black, 2));
        }
        #endregion

        #region Event Handlers
        private void SetEyeShotView(CaseView caseView)
        {
            switch (caseView)
            {
                // A value with no case here leaves the current view unchanged.
                default:
                    break;
                case CaseView.Front:
                    _model.SetView(viewType.Front);
                    break;
                // The sides map crosswise: CaseView.Right selects Eyeshot's Left view, and
                // CaseView.Left below selects its Right view.
                case CaseView.Right:
                    _model.SetView(viewType.Left);
                    break;
                case CaseView.Rear:
                    _model.SetView(viewType.Back);
                    break;
                case CaseView.Left:
                    _model.SetView(viewType.Right);
                    break;
                case CaseView.Bottom:
                    _model.SetView(viewType.Bottom);
                    break;
                case CaseView.Top:
                    _model.SetView(viewType.Top);
                    break;
                case CaseView.Isometric:
                    _model.SetView(viewType.Iso);
                    break;
            }
        }

        private void ViewToolBarButtonClickEventHandler(object sender, EventArgs e)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
            // CaseView member.
            SetEyeShotView((CaseView)Enum.Parse(typeof(CaseView), ((ToolBarButton)sender).Name));
        }
        #endregion
    }
}
