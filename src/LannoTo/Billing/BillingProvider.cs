/*
 * Resolves the billing provider, lazily caching GoogleIAB.Instance on first access.
 */
namespace LannoTo.Billing
{
	public class BillingProvider
	{
		protected static IBillingProvider instance;

		public static IBillingProvider Instance
		{
			get {

				if (instance == null)
				{

					instance = GoogleIAB.Instance;
				}

				return instance;
			}
		}
	}
}
