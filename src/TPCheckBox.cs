namespace Rendator
{
    /// <summary>
    /// A check box whose state is read and set as Checked.
    /// </summary>
    public class TPCheckBox : Xamarin.Forms.CheckBox
    {
        public bool Checked
        {
            get { return IsChecked; }
            set { IsChecked = value; }
        }
    }
}
