/*
 * Builds the pillar course once, in Awake. It walks forward along Z from zero to _limitZ, spawning
 * blocks of pillar lines separated by random empty gaps, and each block's height follows a slope
 * down from _originalY. Awake moves the Z cursor and SpawnPillars lays out the blocks, so the two
 * share the block-state fields between calls.
 */
using DG.Tweening;
using UnityEngine;

public class PillarsSpawner : MonoBehaviour
{
    [SerializeField] private Transform _pillarsParent;
    [SerializeField] private GameObject _pillarPrefab;
    [SerializeField] private float _originalZ,
                                    _originalY,
                                    _minX,
                                    _maxX,
                                    _minY,
                                    _maxY,
                                    _minZ,
                                    _maxZ,
                                    _minZEmptyGap,
                                    _maxZEmptyGap,
                                    _limitZ;
    [SerializeField] int _minPerLine = 2,
                         _maxPerLine = 5;
    [SerializeField] private float _slopeAngle = 35;

    private float _currentZPos,
                  _currentYPos;
    private bool _spawningBlock;
    private int _blockLinesAmount;
    private float _blockLinesZSeparation,
                  _leftBlockXSeparation;
    private int _leftBlockAmountPerLine,
                _rightBlockAmountPerLine;
    private float _leftBlockY,
                  _rightBlockY,
                  _rightBlockXSeparation;


    void Awake () {
        _currentZPos = 0;
        _currentYPos = _originalY;

        while (_currentZPos < _limitZ)
        {
            if (!_spawningBlock)
            {
                // Between blocks the cursor jumps an empty gap, and inside a block it steps by
                // that block's line spacing.
                _currentZPos += Random.Range(_minZEmptyGap, _maxZEmptyGap);
            }
            else
            {
                _currentZPos += _blockLinesZSeparation;
            }

            SpawnPillars();
        }
	}
	
    private void SpawnPillars()
    {
        if (!_spawningBlock)
        {
            _spawningBlock = true;

            // Integer Random.Range excludes its maximum, so a block has 2 to 6 lines. The
            // _maxPerLine + 1 below makes the per-side count inclusive.
            _blockLinesAmount = Random.Range(2, 7);
            _blockLinesZSeparation = Random.Range(_minZ, _maxZ);

            _leftBlockAmountPerLine = Random.Range(_minPerLine, _maxPerLine + 1);
            _leftBlockXSeparation = Random.Range(_minX, _maxX);
            // Each side's height is fixed when the block starts, so every line of a block shares
            // it even as Z grows.
            _leftBlockY = GetYPosition() + Random.Range(_minY, _maxY);

            _rightBlockAmountPerLine = Random.Range(_minPerLine, _maxPerLine + 1);
            _rightBlockXSeparation = Random.Range(_minX, _maxX);
            _rightBlockY = GetYPosition() + Random.Range(_minY, _maxY);
        }

        // Each call places one line. With 3 lines the calls see 3, 2 and 1 and spawn, and the
        // fourth sees 0, ends the block and places nothing.
        if (_blockLinesAmount-- == 0)
        {
            _spawningBlock = false;
            return;
        }

        var pos = 0f;

        // Left pillars go at -sep, -2sep and so on, and right pillars at +sep upward, which leaves
        // x = 0 empty.
        for (int i = 0; i < _leftBlockAmountPerLine; i++)
        {
            pos -= _leftBlockXSeparation;
            Vector3 position = new Vector3(pos, _leftBlockY, _currentZPos);
            var pillar = Instantiate(_pillarPrefab, position, Quaternion.identity);
            pillar.transform.parent = _pillarsParent;
        }

        pos = 0;
        for (int i = 0; i < _rightBlockAmountPerLine; i++)
        {
            pos += _rightBlockXSeparation;
            Vector3 position = new Vector3(pos, _rightBlockY, _currentZPos);
            var pillar = Instantiate(_pillarPrefab, position, Quaternion.identity);
            pillar.transform.parent = _pillarsParent;
        }
    }

    private float GetYPosition()
    {
        float angle = 90f - _slopeAngle;
        float distance = _currentZPos - _originalZ;
        // The drop uses the tangent of the complement of the slope. With _slopeAngle 35 that is
        // tan 55° ≈ 1.43, so a point 10 units past _originalZ sits about 14.3 below _originalY.
        float dist = distance * Mathf.Tan(angle * Mathf.Deg2Rad);

        return _originalY - dist;
    }
}
