/// <summary>
/// The store a product is sold through. Test is the editor's fake store.
/// </summary>
public enum ProductPlatform
{
	Amazon,
	Google,
	IOs,
	Galrotro,
	Stripe,
	Test
}
