// Stand-in for the mshtml interop types (Internet Explorer's document object model, not served here).
// Only the members DorteVan calls: the document's cookie and clear(), getElementById, and an input's value.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        string cookie { get; set; }
        void clear();
    }

    public interface IHTMLElement
    {
        string id { get; set; }
    }

    public interface HTMLDocument : IHTMLDocument2
    {
        IHTMLElement getElementById(string v);
    }

    public interface HTMLInputElement : IHTMLElement
    {
        string value { get; set; }
    }
}
