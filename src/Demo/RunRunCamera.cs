/*
 * Keeps the target within a horizontal window around Camera.main after every LateUpdate. When the
 * target's x offset from the camera leaves limitLeft..limitRight, the camera moves so that the
 * offset equals the crossed limit, and the y and z offsets stay as they were.
 */
using UnityEngine;
using Medvedya.SpriteDeformerTools;

using UniRx;
using UniRx.Triggers;
using UnityEngine.Events;

namespace Demo
{
	public class RunRunCamera : MonoBehaviour
	{
		void Start() {
			this.LateUpdateAsObservable().Subscribe( _ =>
			{
				LateUpdater();
			});
		}

		public Transform target;
		public float limitLeft = -3;
		public float limitRight;

		void LateUpdater() {
			var mainCamera = Camera.main;
			Vector3 diff = target.transform.position - mainCamera.transform.position;
			bool isLimit = false;
			if(diff.x < limitLeft) {
				diff.x = limitLeft;
				isLimit = true;
			}
			else if(limitRight < diff.x) {
				diff.x = limitRight;
				isLimit = true;
			}
			if(isLimit) {
				// For example, with limitLeft -3, target x 0 and camera x 5, diff.x is -5, it is
				// clamped to -3, and the camera moves to x 3.
				mainCamera.transform.position = target.transform.position - diff;
			}
		}
	}
}
