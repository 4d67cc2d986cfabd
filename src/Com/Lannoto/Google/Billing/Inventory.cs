// Stand-in for com/lannoto/google/billing/Inventory, the billing library's list of owned items,
// which can't be had off Android. The stand-in owns nothing, so it holds nothing.
namespace Com.Lannoto.Google.Billing {

	public class Inventory : global::Java.Lang.Object {
	}
}
