/*
 * Code-behind for the design surface. Its constructor only loads the XAML, so everything the view
 * shows and binds is declared in markup. The module resolves this view during preload and uses it
 * as the host for every tool palette button.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Core;
using System.Numerics;
using System.Windows.Media.TextFormatting;
using System.Collections.Concurrent;
using System.Reflection.Emit;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.ViewModels;
using MILAVEX.CaseDesigner.Core;
using System.Reflection.Metadata;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Views
{
    /// <summary>
    /// Interaction logic for DesignSurfaceView.xaml
    /// </summary>
    public partial class DesignSurfaceView : UserControl
    {

        public DesignSurfaceView()
        {
            InitializeComponent();
        }
    }
}
