/*
 * Drives the visual theme and the time effects. It fades the skybox material's three gradient
 * colors and the pillar material's color through a shuffled order of palettes, with a full-screen
 * flash before each change. It also offers camera FOV pulls and slow-motion tweens. Switch
 * advances one palette per call and wraps at the end, while BackToFirst reshuffles and starts the
 * order again from index 0. Both fades run as coroutines that share _switchTime and _switchEasing.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GradientSwitcher : MonoSingleton<GradientSwitcher>
{
    [SerializeField] private Gradient[] _gradients;
    [Space(15)]
    [SerializeField] private float _switchTime = 0.5f;
    [SerializeField] private Color[] _pillarColors;
    [SerializeField] private Material _pillarMaterial;
    [SerializeField] private Image _flasher;
    [SerializeField] private AnimationCurve _switchEasing;
    [Range(0, 1)]
    [SerializeField] private float _slowMoPct = 0.3f;
    [SerializeField] private float _slowMoDuration = 0.5f;

    /// <summary>
    /// Saved in Awake, so SlowMotion always restores the physics step to this value rather than to
    /// whatever it was when called.
    /// </summary>
    private float _originalFixedDeltaTime;
    private Material _skyboxGradient;
    private float _currentTime;
    private int _gradientIndex;
    private Gradient[] _shuffledGradients;
    /// <summary>
    /// This array is indexed by _gradientIndex like _shuffledGradients, so each palette position
    /// pairs with the pillar color at the same position.
    /// </summary>
    private Color[] _shuffledPillarColors;
    private Camera _camera;
    private float _cameraOriginalFOV;

    #region Internal structures

    [System.Serializable]
    public struct Gradient
    {
        public Color TopColor;
        public Color MiddleColor;
        public Color BottomColor;

        /// <summary>
        /// Compares with Equals, which for a struct without its own override compares all three
        /// colors field by field.
        /// </summary>
        public static bool operator ==(Gradient g1, Gradient g2)
        {
            return g1.Equals(g2);
        }

        public static bool operator !=(Gradient g1, Gradient g2)
        {
            return !g1.Equals(g2);
        }
    }

    #endregion


    #region Lifecycle methods

    protected override void Awake()
    {
        base.Awake();

        _gradientIndex = 0;
        _skyboxGradient = RenderSettings.skybox;
        // The shuffle works in place and returns its argument, so _shuffledGradients and
        // _gradients are the same array. The colors set next from _gradients therefore match
        // _shuffledGradients[0].
        _shuffledGradients = ShuffleArray(_gradients);
        _shuffledPillarColors = ShuffleColors(_pillarColors);
        _skyboxGradient.SetColor("_TopColor", _gradients[_gradientIndex].TopColor);
        _skyboxGradient.SetColor("_MiddleColor", _gradients[_gradientIndex].MiddleColor);
        _skyboxGradient.SetColor("_BottomColor", _gradients[_gradientIndex].BottomColor);

        _camera = Camera.main;
        _cameraOriginalFOV = _camera.fieldOfView;

        _originalFixedDeltaTime = Time.fixedDeltaTime;

        // The pillar colors share an array in the same way, so _pillarColors[0] is the first
        // shuffled color.
        _pillarMaterial.SetColor("_Color", _pillarColors[0]);
    }

    #endregion


    #region Public methods
    public void BackToFirst()
    {
        var oldOne = _shuffledGradients[_gradientIndex];
        var oldColor = _shuffledPillarColors[_gradientIndex];

        _shuffledGradients = ShuffleArray(_gradients);
        // Reshuffles until the first entry differs from the palette at the current index.
        while (oldOne == _shuffledGradients[0])
            _shuffledGradients = ShuffleArray(_gradients);
        _shuffledPillarColors = ShuffleColors(_pillarColors);
        while (oldColor == _shuffledPillarColors[0])
            _shuffledPillarColors = ShuffleColors(_pillarColors);

        // Only the pillar color fades here, and the skybox is left as it is.
        StartCoroutine(SwitchPillarColors(oldColor, _shuffledPillarColors[0]));

        _gradientIndex = 0;
    }

    public void Switch()
    {
        var aux = _flasher.color;
        aux.a = 1;
        // The flash fades in over 0.1 s and out over 0.15 s, and the palette index advances only
        // after the fade-out.
        _flasher.DOColor(aux, 0.1f).OnComplete(() =>
        {
            aux.a = 0;
            _flasher.DOColor(aux, 0.15f).OnComplete(() =>
            {
                var lastIndex = _gradientIndex;

                _gradientIndex++;
                if (_gradientIndex >= _shuffledGradients.Length)
                {
                    // The index wraps around, so with 4 palettes index 3 advances to 0.
                    _gradientIndex = 0;
                }

                // SwitchToColors keeps its own clock, so the sky and pillar fades run side by side.
                StartCoroutine(SwitchToColors(_shuffledGradients[lastIndex].TopColor, _shuffledGradients[lastIndex].MiddleColor, _shuffledGradients[lastIndex].BottomColor,
                    _shuffledGradients[_gradientIndex].TopColor, _shuffledGradients[_gradientIndex].MiddleColor, _shuffledGradients[_gradientIndex].BottomColor));
                StartCoroutine(SwitchPillarColors(_shuffledPillarColors[lastIndex], _shuffledPillarColors[_gradientIndex]));
            });
        });
    }

    public void PullCamera()
    {
        SlowMotion();

        var pullCameraSequence = DOTween.Sequence();
        // Widens the FOV to 74 in 0.3 s, then eases back over 2 s to the FOV recorded in Awake.
        pullCameraSequence.Append(_camera.DOFieldOfView(74, 0.3f).SetEase(Ease.OutCubic));
        pullCameraSequence.Append(_camera.DOFieldOfView(_cameraOriginalFOV, 2f).SetEase(Ease.OutCubic));
    }

    public void SlowMotion()
    {
        var slowMotionSequence = DOTween.Sequence();

        // Scales the current step. For example, 0.02 with _slowMoPct 0.3 gives 0.006, so physics
        // keeps stepping in proportion to the slowed time scale.
        var newFixedDeltaTime = Time.fixedDeltaTime * _slowMoPct;

        // Time scale and physics step ease down together over 0.05 s, hold for _slowMoDuration,
        // then ease back together over 0.15 s.
        slowMotionSequence.Append(DOTween.To(() => Time.timeScale, x => Time.timeScale = x, _slowMoPct, 0.05f));
        slowMotionSequence.Join(DOTween.To(() => Time.fixedDeltaTime, x => Time.fixedDeltaTime = x, newFixedDeltaTime, 0.05f));
        slowMotionSequence.AppendInterval(_slowMoDuration);
        slowMotionSequence.Append(DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1, 0.15f));
        slowMotionSequence.Join(DOTween.To(() => Time.fixedDeltaTime, x => Time.fixedDeltaTime = x, _originalFixedDeltaTime, 0.15f));
    }

    #endregion


    #region Private methods
    private IEnumerator SwitchToColors(Color fromTopColor, Color fromMiddleColor, Color fromBottomColor, Color toTopColor, Color toMiddleColor, Color toBottomColor)
    {
        float currentTime = 0;

        // normalizedTime climbs from 0 toward 1 as frames pass. The loop stops on the first frame
        // where the elapsed time exceeds _switchTime.
        while (currentTime <= _switchTime)
        {
            var normalizedTime = currentTime / _switchTime;

            _skyboxGradient.SetColor("_TopColor", Color.Lerp(fromTopColor, toTopColor, _switchEasing.Evaluate(normalizedTime)));
            _skyboxGradient.SetColor("_MiddleColor", Color.Lerp(fromMiddleColor, toMiddleColor, _switchEasing.Evaluate(normalizedTime)));
            _skyboxGradient.SetColor("_BottomColor", Color.Lerp(fromBottomColor, toBottomColor, _switchEasing.Evaluate(normalizedTime)));

            currentTime += Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator SwitchPillarColors(Color fromColor, Color toColor)
    {
        // Uses the shared _currentTime field rather than a local, so starting another pillar fade
        // resets the clock of one already running.
        _currentTime = 0;

        while (_currentTime <= _switchTime)
        {
            var normalizedTime = _currentTime / _switchTime;

            _pillarMaterial.SetColor("_Color", Color.Lerp(fromColor, toColor, _switchEasing.Evaluate(normalizedTime)));

            _currentTime += Time.deltaTime;
            yield return null;
        }
    }

    private Gradient[] ShuffleArray(Gradient[] array)
    {
        System.Random rnd = new System.Random();

        // Shuffles in place, Fisher–Yates style. Each step swaps a random element among the first
        // i with position i - 1, which fixes the last open slot.
        for (int i = array.Length; i > 0; i--)
        {
            int j = rnd.Next(i);
            var k = array[j];
            array[j] = array[i - 1];
            array[i - 1] = k;
        }

        return array;
    }

    private Color[] ShuffleColors(Color[] array)
    {
        System.Random rnd = new System.Random();

        for (int i = array.Length; i > 0; i--)
        {
            int j = rnd.Next(i);
            var k = array[j];
            array[j] = array[i - 1];
            array[i - 1] = k;
        }

        return array;
    }

    #endregion
}
