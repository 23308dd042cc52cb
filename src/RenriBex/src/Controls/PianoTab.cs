/*
 * A user control that fills itself with one docked grid-with-bar, exposes that grid read-only and
 * attaches a load handler.
 */
using System;
using Rennovel.Framework.Controls;
using Rennovel.Framework.Controls.UserControls.Grid;

namespace Rennovel.Gescom.RenriBex
{
    public partial class PianoTab : PXtraUserControl
    {
        public PianoTab()
        {
            InitializeComponent();

            this.Load += PianoTab_Load;
            // This replaces the name assigned during designer initialization.
            this.Name = "PianoTab";
        }

        public GridWithBar GridWithBar => gridWithBar;
        
        private void PianoTab_Load(object sender, EventArgs e)
        {
            if (this.DesignMode == false)
            {

            }
        }
    }
}
