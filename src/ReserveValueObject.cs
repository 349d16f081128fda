/*
 * Holds one untyped value on a GameObject for other code to read.
 */
using UnityEngine;

//名前変更によってUnityのデータが切れないように参照用一時置のGameObject
public class ReserveValueObject : MonoBehaviour {

	public object value;
}
