/*
 * Moves an object back and forth along local x between the edges of a floor, reversing direction
 * after each leg of _duration seconds.
 */
using UnityEngine;

public class SideMovement : MonoBehaviour
{
    private enum Direction { Left, Right };

    [SerializeField]
    private Transform _floor;

    [SerializeField]
    private float _duration;
    private float _minX;
    private float _maxX;
    private float _currentTime;
    private float _startingPos;

    private Direction _direction;

    private void Awake()
    {
        float halfFloorLength = _floor.localScale.x / 2;

        // The bounds keep the object's edges on the floor: a floor scale of 3 and an object scale
        // of 1 give -1 to 1.
        _minX = -halfFloorLength + (transform.localScale.x / 2);
        _maxX = halfFloorLength - (transform.localScale.x / 2);

        _startingPos = transform.localPosition.x;
        // The object first heads toward the far side from where it starts.
        _direction = _startingPos < 0 ? Direction.Right : Direction.Left;
    }

    private void Update()
    {
        float destination = _direction == Direction.Right ? _maxX : _minX;

        if (_currentTime <= _duration)
        {
            _currentTime += Time.deltaTime;

            Vector3 pos = transform.localPosition;
            // Each leg starts from where the last one ended, so a first leg from mid-floor covers
            // less distance in the same time; Lerp clamps the fraction at 1.
            pos.x = Mathf.Lerp(_startingPos, destination, (_currentTime / _duration));

            transform.localPosition = pos;
        }
        else
        {
            // The frame that flips direction does not move the object.
            _currentTime = 0f;
            _direction = _direction == Direction.Right ? Direction.Left : Direction.Right;
            _startingPos = transform.localPosition.x;
        }
    }
}
