namespace RalleNix.ViewModels
{
    /// <summary>
    /// BindingContext of WebPage; its Url is bound to the web view's Source.
    /// </summary>
    public class WebPageViewModel
    {
        public string Url { get; set; }
    }
}
