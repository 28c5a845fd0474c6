namespace Orwell.Applications
{
    /// <summary>
    /// An image that links to another document; its outline shows the link's colour.
    /// </summary>
    public class DocumentImageButtonLink : HyperLink
    {
    }
}
