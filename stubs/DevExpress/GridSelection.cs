// Stand-in for DevExpress: the selection change event data of DevExpress.Data that the partner's pianos grid names
// (issue 6; GridView.SelectionChanged still passes EventArgs.Empty, see Controls.cs).
using System;

namespace DevExpress.Data
{
    public class SelectionChangedEventArgs : EventArgs { }
}
