/*
 * Demo character driven by UniRx frame streams. Each frame it checks whether it has dropped more
 * than 12 units below demo.accelerationTarget and, if so, hands its PrefabRootObject back to
 * demo.takosanCache. In the late-update stream, a Jump button press adds an upward force of 400.
 */
using UnityEngine;
using UniRx;

namespace Demo
{
    public class Takosan : MonoBehaviour
    {
        public TakosanDemo demo;
        private readonly float jumpPower = 400f;

        private PrefabRootObject prefab;
        private Rigidbody2D rigidbody;

        /// <summary>
        /// Components are fetched before subscribing, and AddTo(this) ends both subscriptions when
        /// this object is destroyed.
        /// </summary>
        private void Start()
        {
            this.rigidbody = this.GetComponent<Rigidbody2D>();
            this.prefab = this.GetComponent<PrefabRootObject>();
            // Jump input is polled in the late update stream, not in FixedUpdate.
            Observable.EveryUpdate().Subscribe(_ => this.Updater()).AddTo(this);
            Observable.EveryLateUpdate().Subscribe(_ => this.LateUpdater()).AddTo(this);
        }

        private void Updater()
        {
            if (this.demo != null)
            {
                // Example: with the target at y = 5, the release happens once y drops below -7.
                if (this.transform.position.y < this.demo.accelerationTarget.position.y - 12f)
                {
                    this.demo.takosanCache.Release(this.prefab);
                }
            }
        }

        private void LateUpdater()
        {
            if (this.IsKeyOnJump())
            {
                this.rigidbody.AddForce(Vector2.up * this.jumpPower);
            }
        }

        private bool IsKeyOnJump()
        {
            return Input.GetButtonDown("Jump");
        }

    }
}
