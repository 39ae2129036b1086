// Stand-in for the native bridge of the maker's SDK (Funplus): the SDK answered its calls through a
// hidden object in the scene, on a later frame. Here the hidden "FunplusSDK" object does (NextFrame).
using System;

namespace Funplus
{
	internal static class SdkCallbacks
	{
		internal static void Post(Action answer)
		{
			NextFrame.Post("FunplusSDK", answer);
		}
	}
}
