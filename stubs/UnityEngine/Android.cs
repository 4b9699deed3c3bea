// Stand-in for the Unity engine: AndroidJavaClass/AndroidJavaObject. The game's Java plug-ins are device code; the push
// plug-in answers with a made-up device token, the billing plug-in answers every purchase unpaid, the local-notification
// plug-in logs its calls, and every other call does nothing.
using System;

namespace UnityEngine {

	public class AndroidJavaObject {
		protected readonly string className;
		public AndroidJavaObject(string className) { this.className = className; }
		public void CallStatic(string methodName, params object[] args) { AndroidJavaClass.Answer(className, methodName, args); }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		static string purchaser, purchaseUrl, productId, paidResult;

		public AndroidJavaClass(string className) : base(className) { }

		// For tests only: the next purchase is paid with this receipt, which goes to the game's server and then to onPurchaseResult.
		public static void PayNextPurchase(string result) { paidResult = result; }

		internal static void Answer(string className, string methodName, object[] args) {
			if (className.Contains("LocalNotification")) Debug.Log("LocalNotification." + methodName + ": " + string.Join(", ", args));
			if (className.Contains("GCM") && methodName == "initGCM") Later((string)args[0], "onGCMReady", "gcm-" + Guid.NewGuid().ToString("N"));
			if (!className.Contains("Purchase")) return;
			if (methodName == "initPurchase") {
				purchaser = (string)args[0];
				purchaseUrl = (string)args[3];
				Later(purchaser, "onPurchaseReady", "");
			}
			else if (methodName == "checkPurchase") Later(purchaser, "onPurchaseCheckFinish", "");
			else if (methodName == "startPurchase" || methodName == "retryPurchase") {
				if (args.Length > 0) productId = (string)args[0];
				if (paidResult == null) {
					Later(purchaser, "onPurchaseError", "0");
					return;
				}
				WWWForm form = new WWWForm();
				form.AddField("product_id", productId);
				form.AddField("receipt", paidResult);
				Reply(new WWW(purchaseUrl, form), paidResult);
				paidResult = null;
			}
		}

		// The game server's reply to the receipt decides the answer.
		static void Reply(WWW www, string result) {
			if (!www.isDone) Loop.nextFrame.Add(() => Reply(www, result));
			else if (www.error == null && www.text == "0") Later(purchaser, "onPurchaseResult", result);
			else Later(purchaser, "onPurchaseError", www.error ?? www.text);
		}

		// As the plug-in's UnitySendMessage: delivered on the next frame to the active object of that name.
		static void Later(string objectName, string methodName, string message) {
			Loop.nextFrame.Add(() => {
				GameObject g = EngineHost.FindActive(objectName);
				if (g == null) Debug.Log("UnitySendMessage: no object " + objectName);
				else g.SendMessage(methodName, message);
			});
		}
	}
}
