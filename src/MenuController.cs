/*
 * Base for menu screens whose listed buttons and labels start at zero scale. They pop to full size
 * with a 0.2-second OutBack ease whenever the object is enabled. Disable shrinks them back to
 * zero, then runs the optional callback and deactivates the object. PopInUI and PopOutUI both
 * build one DOTween sequence in which all element tweens play together after an optional delay.
 */
using DG.Tweening;
using UnityEngine;

public abstract class MenuController : MonoBehaviour {

    [SerializeField] protected Transform[] _buttonsAndLabels;

    protected virtual void Awake() {
        foreach (Transform t in _buttonsAndLabels) {
            t.localScale = Vector3.zero;
        }
    }

    protected virtual void OnEnable() {
        PopInUI();
    }

    #region Pop In & Out

    protected Sequence PopInUI(float delay = 0f) {
        Sequence s = DOTween.Sequence();

        // With a delay, the first scale tween must be appended after the interval so it waits for
        // it, and the rest join that tween. With no delay, every tween is joined at time zero.
        bool first = false;

        if (delay > 0f) {
            s.AppendInterval(delay);
            first = true;
        }

        foreach (Transform t in _buttonsAndLabels) {
            if (first) {
                s.Append(t.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));
                first = false;
            } else {
                s.Join(t.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));
            }
        }

        return s;
    }

    protected Sequence PopOutUI(float delay = 0f) {
        Sequence s = DOTween.Sequence();

        bool first = false;

        if (delay > 0f) {
            s.AppendInterval(delay);
            first = true;
        }

        foreach (Transform t in _buttonsAndLabels) {
            if (first) {
                s.Append(t.DOScale(Vector3.zero, 0.2f));
                first = false;
            } else {
                s.Join(t.DOScale(Vector3.zero, 0.2f));
            }
        }

        return s;
    }

    public void Disable(System.Action callback = null) {
        var s = PopOutUI();
        s.OnComplete(() => {
            if (callback != null) {
                callback();
            }
            gameObject.SetActive(false);
        });
    }

    #endregion
}
