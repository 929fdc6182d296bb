/*
 * Blocking overlay that, once shown, hides itself on the first visible frame in which the
 * GameManager no longer reports loading.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    public class BlockRaycastUI : IUserInterface
    {
        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("BlockRaycastUI").gameObject;
            Hide(false);
        }

        public override void Release()
        {

        }

        public override void Update()
        {
            if (!IsVisible())
                return;

            if (!MonoInstance<GameManager>.GetInstance().IsLoading())
                Hide(false);
        }
    }
}
