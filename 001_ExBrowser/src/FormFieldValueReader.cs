using OpenQA.Selenium;

internal sealed class FormFieldValueReader : ScriptActionBase {
	private ElementFinder finder;
	public FormFieldValueReader(ElementFinder a) {
		finder = a;
	}
	/// <summary>
	/// For one tag and type combination, the result is one of two fixed strings depending on
	/// whether a further attribute is present. For every other element, a single attribute value is
	/// returned as is.
	/// </summary>
	protected override object ExecuteSeleniumCommand(IWebDriver a, string e, string @as) {
		IWebElement element = finder.FindElement(a, e);
		if (element.TagName == ResourceStringLoader.ResolveString(2017502758) && element.GetAttribute(ResourceStringLoader.ResolveString(2017512665)) == ResourceStringLoader.ResolveString(2017502738)) {
			if (element.GetAttribute(ResourceStringLoader.ResolveString(2017502721)) == null) {
				return ResourceStringLoader.ResolveString(2017502735);
			}
			return ResourceStringLoader.ResolveString(2017502841);
		}
		return element.GetAttribute(ResourceStringLoader.ResolveString(2017484220));
	}
}
