// Stand-in for DevExpress (DevExpress.Data): the event args of a grid's selection change that views subscribe to.
namespace DevExpress.Data
{
    public class SelectionChangedEventArgs : System.EventArgs { }
}
