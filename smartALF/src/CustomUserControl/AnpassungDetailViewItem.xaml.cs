namespace smartALF.CustomUserControl
{
    /// <summary>
    /// Interaction logic for AnpassungDetailViewItem.xaml
    /// </summary>
    public partial class AnpassungDetailViewItem
    {
        ///METHODS
        #region CustomElementSetup
        public AnpassungDetailViewItem()
        {
            // No setup beyond the XAML.
            InitializeComponent();
        }
        #endregion
    }
}
