using UnityEngine;

namespace MUI
{
    /// <summary>
    /// A panel of type T that an MController shows and hides.
    /// </summary>
    public abstract class MView<T> : MonoBehaviour
    {
        public abstract T Type { get; }

        public virtual void Awake()
        {
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
            OnHided();
        }

        public virtual void OnHided()
        {
        }
    }
}
