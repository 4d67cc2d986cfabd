// Stand-in for com/lannoto/google/billing/Purchase, the billing library's record of a Google Play
// purchase, which can't be had off Android. No caller reads it, so it holds nothing.
namespace Com.Lannoto.Google.Billing {

	public class Purchase : global::Java.Lang.Object {
	}
}
