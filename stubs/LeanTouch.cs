// Small working replacement of the touch library Lean.Touch: one finger from the mouse button, with position snapshots for swipes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        private const float SnapshotAge = 1f;

        public Vector2 ScreenPosition;

        private readonly List<(float Time, Vector2 Position)> _snapshots = new List<(float, Vector2)>();

        internal void Record(Vector2 position)
        {
            float now = Time.realtimeSinceStartup;
            ScreenPosition = position;
            _snapshots.Add((now, position));
            // Keeps one snapshot older than the limit so a delta over the whole span still has a start.
            while (_snapshots.Count > 1 && _snapshots[1].Time < now - SnapshotAge)
                _snapshots.RemoveAt(0);
        }

        public Vector2 GetSnapshotScreenDelta(float deltaTime)
        {
            // The small margin keeps a snapshot taken exactly deltaTime ago despite float rounding of the clock.
            float since = Time.realtimeSinceStartup - deltaTime + 1e-4f;
            Vector2 from = _snapshots.Count > 0 ? _snapshots[0].Position : ScreenPosition;
            foreach (var snapshot in _snapshots)
            {
                if (snapshot.Time > since)
                    break;
                from = snapshot.Position;
            }
            return ScreenPosition - from;
        }
    }

    public class LeanTouch : MonoBehaviour
    {
        public static LeanTouch Instance;

        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<LeanFinger> OnFingerSet;
        public static event Action<LeanFinger> OnFingerUp;

        public float SwipeThreshold = 50;
        public float TapThreshold = 0.2f;

        private LeanFinger _finger;

        private void OnEnable()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        private void Update()
        {
            if (Input.GetMouseButton(0))
            {
                bool down = _finger == null;
                if (down)
                    _finger = new LeanFinger();
                Vector3 mouse = Input.mousePosition;
                _finger.Record(new Vector2(mouse.x, mouse.y));
                if (down)
                    OnFingerDown?.Invoke(_finger);
                OnFingerSet?.Invoke(_finger);
            }
            else if (_finger != null)
            {
                LeanFinger finger = _finger;
                _finger = null;
                OnFingerUp?.Invoke(finger);
            }
        }
    }
}
