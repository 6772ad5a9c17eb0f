/*
 * Keeps the camera background and the fog the same colour. Awake applies the first shuffled colour
 * at once, and Switch and BackToFirst tween both colours with DOTween.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;

public class BGColorAndFogSwitcher : MonoSingleton<BGColorAndFogSwitcher>
{
	[SerializeField] private Color[] _colors = null;
	[SerializeField] private float _colorChangeDuration = 0.5f;

	private Camera _camera;
	private int _colorIndex = 0;

	private Color[] _shuffledColors = null;

	protected override void Awake()
	{
		_camera = Camera.main;

		_colorIndex = 0;
		// Shuffles _colors in place, so both fields share one array, and an empty array makes the
		// next line throw.
		_shuffledColors = ShuffleColors( _colors );

		_camera.backgroundColor = _shuffledColors[ _colorIndex ];
		RenderSettings.fogColor = _shuffledColors[ _colorIndex ];
	}

	public void BackToFirst()
	{
		_camera.DOColor( _shuffledColors[ 0 ], _colorChangeDuration );
		DOTween.To( () => RenderSettings.fogColor, x => RenderSettings.fogColor = x, _shuffledColors[0], .3f );
		_colorIndex = 0;
	}

	public void Switch()
	{
		// The int max of Range is excluded, so any index from 0 to Length-1 can be picked,
		// including the current one.
		Color targetColor = _colors[ Random.Range( 0, _colors.Length ) ];

		_camera.DOColor( targetColor, _colorChangeDuration );
		DOTween.To( () => RenderSettings.fogColor, x => RenderSettings.fogColor = x, targetColor, _colorChangeDuration );
	}

	Color[] ShuffleColors( Color[] array )
	{
		System.Random rnd = new System.Random();
		// For three colours, i=3 swaps a random slot into index 2, i=2 does the same for index 1,
		// and i=1 leaves index 0.
		for( int i=array.Length; i>0; --i )
		{
			int rndIndex = rnd.Next( i );
			Color temp = array[ rndIndex ];
			array[ rndIndex ] = array[ i - 1 ];
			array[ i - 1 ] = temp;
		}

		return array;
	}
}
