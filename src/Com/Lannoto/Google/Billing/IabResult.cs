// Stand-in for com/lannoto/google/billing/IabResult, the billing library's result of a Google Play
// billing call, which can't be had off Android: a response code, 0 meaning OK.
using System;

namespace Com.Lannoto.Google.Billing {

	public class IabResult : global::Java.Lang.Object {

		public IabResult (int response)
		{
			Response = response;
		}

		public int Response { get; private set; }

		public bool IsSuccess {
			get { return Response == 0; }
		}
	}
}
