using System.Collections.Generic;
using UnityEngine;

namespace MUI
{
    /// <summary>
    /// Keeps exactly one of its panels visible.
    /// </summary>
    public class MController<T> : MonoBehaviour
    {
        public List<MView<T>> panels = new List<MView<T>>();

        public void SwitchPanel(T type)
        {
            // Panels start visible in the scene so each one's Awake runs at load; every other visible one is hidden.
            foreach (var panel in panels)
            {
                if (panel.gameObject.activeSelf && !Equals(panel.Type, type))
                    panel.Hide();
            }

            var next = panels.Find(o => Equals(o.Type, type));

            if (next.gameObject.activeSelf)
                next.Hide();

            next.Show();
        }
    }
}
