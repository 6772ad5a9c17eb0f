// Stand-in for the Fingers gesture plug-in (DigitalRubyShared): a one-finger pan read from the mouse/pointer each frame.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
    public enum GestureRecognizerState { Possible, Began, Executing, Ended, EndPending, Failed }

    public delegate void GestureRecognizerStateUpdatedDelegate(GestureRecognizer gesture);

    /// <summary>Scene object that feeds the pointer to its gestures every frame.</summary>
    public class FingersScript : MonoBehaviour
    {
        private static FingersScript _instance;
        private readonly List<GestureRecognizer> _gestures = new List<GestureRecognizer>();

        public static FingersScript Instance
        {
            get
            {
                if (_instance == null) _instance = FindObjectOfType<FingersScript>();
                return _instance;
            }
        }

        private void Awake() { _instance = this; }

        public void AddGesture(GestureRecognizer gesture)
        {
            if (gesture != null && !_gestures.Contains(gesture)) _gestures.Add(gesture);
        }

        private void Update()
        {
            bool down = Input.GetMouseButton(0);
            Vector3 pos = Input.mousePosition;
            for (int i = 0; i < _gestures.Count; i++) _gestures[i].Process(down, pos.x, pos.y);
        }
    }

    /// <summary>Base gesture: a state reported through StateUpdated on each change.</summary>
    public abstract class GestureRecognizer
    {
        public GestureRecognizerState State { get; private set; }
        public event GestureRecognizerStateUpdatedDelegate StateUpdated;

        protected void SetState(GestureRecognizerState state)
        {
            State = state;
            StateUpdated?.Invoke(this);
        }

        // Drops the current gesture; it can start again only after the finger lifts.
        public virtual void Reset()
        {
            if (State != GestureRecognizerState.Possible) SetState(GestureRecognizerState.Possible);
        }

        internal abstract void Process(bool down, float x, float y);
    }

    /// <summary>Pan: begins after moving ThresholdUnits pixels from the press, reports DeltaX per moved frame.</summary>
    public class PanGestureRecognizer : GestureRecognizer
    {
        public int MinimumNumberOfTouchesToTrack { get; set; } = 1;
        public float ThresholdUnits { get; set; }
        public float DeltaX { get; private set; }

        private bool _tracking, _blocked;
        private float _startX, _startY, _lastX, _lastY;

        public override void Reset()
        {
            _blocked = _tracking;
            _tracking = false;
            DeltaX = 0f;
            base.Reset();
        }

        internal override void Process(bool down, float x, float y)
        {
            if (!down)
            {
                _tracking = _blocked = false;
                if (State == GestureRecognizerState.Began || State == GestureRecognizerState.Executing)
                {
                    SetState(GestureRecognizerState.Ended);
                    SetState(GestureRecognizerState.Possible);
                }
                return;
            }
            if (_blocked) return;
            if (!_tracking)
            {
                _tracking = true;
                _startX = _lastX = x;
                _startY = _lastY = y;
                return;
            }
            if (x == _lastX && y == _lastY) return;
            if (State == GestureRecognizerState.Possible)
            {
                float dx = x - _startX, dy = y - _startY;
                if (Mathf.Sqrt(dx * dx + dy * dy) < ThresholdUnits) return;
                DeltaX = x - _startX;
                _lastX = x; _lastY = y;
                SetState(GestureRecognizerState.Began);
                return;
            }
            DeltaX = x - _lastX;
            _lastX = x; _lastY = y;
            SetState(GestureRecognizerState.Executing);
        }
    }
}
