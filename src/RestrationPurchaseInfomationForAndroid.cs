/*
 * Restration returns a coroutine that finishes at once without yielding anything.
 */
using System.Collections;

public class RestrationPurchaseInfomationForAndroid {
	public static IEnumerator Restration() { yield break; }
}
