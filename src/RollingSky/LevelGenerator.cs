/*
 * Builds a descending track of platforms with lines of pillars on both sides. Awake and OnReset
 * lay a chain of 50 platforms, each placed from the previous platform's third child. After that,
 * each PlatformController OnCleanup event appends one more platform. A platform is a regular
 * prefab, a shifted side prefab, a side pair, or a progression platform once the counter reaches a
 * doubling threshold. After each platform, pillar lines are added at rising z until they pass the
 * new platform's third child. The lines come in blocks that share count, spacing and height.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RollingSky {
    public class LevelGenerator : MonoBehaviour {

        [Header("Platforms")]
        [SerializeField] private GameObject[] _platformPrefabs;
        [SerializeField][Range(0f, 1f)] private float _sidePlatformChance = 0.3f;
        [SerializeField] private GameObject[] _sidePlatformPrefabs;
        [SerializeField] private GameObject _progressionPlatform;
        /// <summary>
        /// The threshold doubles after each use, so with 10 the 10th, 20th, 40th, 80th platforms
        /// and so on are progression platforms.
        /// </summary>
        [SerializeField] private int _progressionStartAt = 10;
        [SerializeField] private Transform _platformsParent;
        [SerializeField] private Transform _startingPosition;

        [Header("Pillars")][Space(10f)]
        [SerializeField] private Transform _pillarsParent;
        [SerializeField] private GameObject _pillarPrefab;

        [SerializeField] private int _minPerLine = 2;
        [SerializeField] private int _maxPerLine = 5;

        [SerializeField] private float _slopeAngle = 35f;

        [SerializeField] private float _originalZ;
        [SerializeField] private float _originalY;

        [SerializeField] private float _minX;
        [SerializeField] private float _maxX;
        [SerializeField] private float _minY;
        [SerializeField] private float _maxY;
        [SerializeField] private float _minZ;
        [SerializeField] private float _maxZ;

        [SerializeField] private float _minZEmptyGap;
        [SerializeField] private float _maxZEmptyGap;

        private int _amountToCreateAtStart = 50;

        /// <summary>
        /// z of the newest pillar line. Pillars keep being added until it reaches the newest
        /// platform's third child.
        /// </summary>
        private float _currentZPos;

        /// <summary>
        /// Block settings persist across SpawnPillars calls, because one block's lines are spread
        /// over several calls and possibly several platforms.
        /// </summary>
        private bool _spawningBlock;
        private int _blockLinesAmount;
        private float _blockLinesZSeparation;

        private int _leftBlockAmountPerLine;
        private float _leftBlockXSeparation;
        private float _leftBlockY;

        private int _rightBlockAmountPerLine;
        private float _rightBlockXSeparation;
        private float _rightBlockY;

        /// <summary>
        /// Starts at 1 and rises after each instantiated platform, so a side pair adds 2.
        /// </summary>
        private int _platformCounter = 1;
        private GameObject _currentPlatform;
        private List<GameObject> _platforms;
        private List<GameObject> _pillars;
        private int _progressionAt;

        /// <summary>
        /// While true, the platforms get speed boosters and a pillar block starts at the absolute z
        /// _minZEmptyGap.
        /// </summary>
        private bool _firstPlatform = true;
        /// <summary>
        /// The first progression platform keeps its last child as built; later ones have it
        /// narrowed and moved.
        /// </summary>
        private bool _firstProgressionPlatform = true;

        void Awake() {
            _currentZPos = 0f;
            
            _platforms = new List<GameObject>();
            _pillars = new List<GameObject>();
            SpawnLevel();
        }

        private void OnEnable() {
            GameController.OnReset += OnReset;
            PlatformController.OnCleanup += Spawn;
        }

        private void OnDisable() {
            GameController.OnReset -= OnReset;
            PlatformController.OnCleanup -= Spawn;
        }

        #region Spawning

        private void SpawnLevel() {
            _firstPlatform = true;
            _firstProgressionPlatform = true;
            _progressionAt = _progressionStartAt;

            SpawnPlatform(_startingPosition.position);

            // One platform is already placed at the start, so 49 more make 50.
            int times = _amountToCreateAtStart - 1;
            for (int i = 0; i < times; ++i) {
                SpawnPlatform(_currentPlatform.transform.GetChild(2).position);
            }
        }

        /// <summary>
        /// The cleaned-up platform is not used; a new one is appended after the newest platform.
        /// </summary>
        private void Spawn(GameObject platform) {
            SpawnPlatform(_currentPlatform.transform.GetChild(2).position);
        }

        private void SpawnPlatform(Vector3 position) {
            // With both values 0, the offset adds only (0, -2, 1) and the clamp sets x to 0. So
            // each base position is centered, 2 lower and 1 further along z than the previous
            // third child.
            float positionLimit = 0f;
            float randomOffset = 0f;

            Vector3 extraPos = new Vector3(Random.Range(-randomOffset, randomOffset), -2f, 1f);

            position += extraPos;

            if (position.x > positionLimit) {
                position.x = positionLimit;
            } else if (position.x < -positionLimit) {
                position.x = -positionLimit;
            }

            GameObject go;
            bool isDoubleSidePlatform = false;
            bool isProgressionPlatform = false;

            // A double-side pair can step over the target; the next spawn then takes its place.
            if (_platformCounter >= _progressionAt) {
                go = _progressionPlatform;
                _progressionAt += _progressionAt;
                isProgressionPlatform = true;
            } else if (Random.Range(0f,1f) <= _sidePlatformChance) {
                // The integer Range excludes its top, so r runs from 0 to Length. The extra value
                // Length picks the pair built from prefab 0. With 2 side prefabs, each of 0, 1 and
                // 2 has a one-in-three chance.
                int r = Random.Range(0, _sidePlatformPrefabs.Length + 1);
                if (r < _sidePlatformPrefabs.Length) {
                    go = _sidePlatformPrefabs[r];
                    // A single side platform shifts 0.3 left or right with even odds.
                    randomOffset = Random.Range(0f, 1f) <= 0.5f ? -0.3f : 0.3f;
                    position += new Vector3(randomOffset, 0f, 0f);
                } else {
                    go = _sidePlatformPrefabs[0];
                    isDoubleSidePlatform = true;
                }
            } else {
                go = _platformPrefabs[Random.Range(0, _platformPrefabs.Length)];
            }

            if (isDoubleSidePlatform) {
                bool isEven = false;

                // The pair sits at x -0.3 and +0.3. _currentPlatform ends as the right one, so the
                // chain continues from its third child.
                position += new Vector3(-0.3f, 0f, 0f);
                _currentPlatform = Instantiate(go, position, _platformsParent.rotation);
                _platforms.Add(_currentPlatform);
                _platformCounter++;

                if (_firstPlatform) {
                    _currentPlatform.GetComponent<PlatformController>().EnableSpeedBooster();
                }

                _currentPlatform.transform.parent = _platformsParent;

                // Exactly one of the pair gets child 4 and that child's first child active; the
                // other has child 4 disabled.
                if (Random.Range(0f, 1f) <= 0.5f) {
                    isEven = true;
                    _currentPlatform.transform.GetChild(4).gameObject.SetActive(true);
                    _currentPlatform.transform.GetChild(4).GetChild(0).gameObject.SetActive(true);
                } else {
                    _currentPlatform.transform.GetChild(4).gameObject.SetActive(false);
                }

                position += new Vector3(0.6f, 0f, 0f);
                _currentPlatform = Instantiate(go, position, _platformsParent.rotation);
                _platforms.Add(_currentPlatform);
                _platformCounter++;

                if (_firstPlatform) {
                    _currentPlatform.GetComponent<PlatformController>().EnableSpeedBooster();
                }

                _currentPlatform.transform.parent = _platformsParent;

                if (!isEven) {
                    _currentPlatform.transform.GetChild(4).gameObject.SetActive(true);
                    _currentPlatform.transform.GetChild(4).GetChild(0).gameObject.SetActive(true);
                } else {
                    _currentPlatform.transform.GetChild(4).gameObject.SetActive(false);
                }
            } else {
                _currentPlatform = Instantiate(go, position, _platformsParent.rotation);
                _platforms.Add(_currentPlatform);
                _platformCounter++;
                if (_firstPlatform) {
                    _currentPlatform.GetComponent<PlatformController>().EnableSpeedBooster();
                }

                if (isProgressionPlatform) {
                    if (_firstProgressionPlatform) {
                        _firstProgressionPlatform = false;
                    } else {
                        // The child index comes from the prefab's child count and is applied to
                        // the instance. Its last child is set to x scale 0.15 at a random world x
                        // between -0.7 and 0.7.
                        var lastChildScale = _currentPlatform.transform.GetChild(go.transform.childCount-1).localScale;
                        lastChildScale.x = 0.15f;
                        _currentPlatform.transform.GetChild(go.transform.childCount-1).localScale = lastChildScale;
                        var lastChildPosition = _currentPlatform.transform.GetChild(go.transform.childCount-1).position;
                        lastChildPosition.x = Random.Range(-0.7f, 0.7f);
                        _currentPlatform.transform.GetChild(go.transform.childCount-1).position = lastChildPosition;
                    }
                }
                
                _currentPlatform.transform.parent = _platformsParent;
            }

            // Outside a block, z jumps by a random empty gap before SpawnPillars opens a new block
            // there. Inside a block, z moves by the block's line spacing.
            while(_currentZPos < _currentPlatform.transform.GetChild(2).position.z) {
                if (!_spawningBlock) {
                    if (_firstPlatform) {
                        _currentZPos = _minZEmptyGap;
                    } else {
                        _currentZPos += Random.Range(_minZEmptyGap, _maxZEmptyGap);
                    }
                } else {
                    _currentZPos += _blockLinesZSeparation;
                }

                SpawnPillars();
            }

            if (_firstPlatform) {
                _firstPlatform = false;
            }
        }

        #endregion

        #region Behaviour

        private void SpawnPillars() {
            if (!_spawningBlock) {
                _spawningBlock = true;

                // The integer Range gives 2 to 6 lines.
                _blockLinesAmount = Random.Range(2, 7);
                _blockLinesZSeparation = Random.Range(_minZ, _maxZ);

                // Adding 1 makes _maxPerLine reachable; with 2 and 5, a side has 2 to 5 pillars.
                _leftBlockAmountPerLine = Random.Range(_minPerLine, _maxPerLine + 1);
                _leftBlockXSeparation = Random.Range(_minX, _maxX);
                // Height is the slope line's height at the block's first z plus a random offset,
                // drawn separately for each side.
                _leftBlockY = GetYPosition() + Random.Range(_minY, _maxY);

                _rightBlockAmountPerLine = Random.Range(_minPerLine, _maxPerLine + 1);
                _rightBlockXSeparation = Random.Range(_minX, _maxX);
                _rightBlockY = GetYPosition() + Random.Range(_minY, _maxY);
            }

            // The count is checked before decrementing. With 2 lines, the calls see 2 and 1 and
            // place lines, then see 0 and end the block with no line. The z step made before that
            // call adds to the next empty gap.
            if (_blockLinesAmount-- == 0) {
                _spawningBlock = false;
                return;
            }

            float x = 0f;
            // Pillars step outward from x 0 without one at 0. For example, 3 left pillars with
            // spacing 1.5 go at -1.5, -3 and -4.5.
            for (int i = 0; i < _leftBlockAmountPerLine; ++i) {
                x -= _leftBlockXSeparation;
                Vector3 position = new Vector3(x, _leftBlockY, _currentZPos);
                GameObject go = Instantiate(_pillarPrefab, position, Quaternion.identity);
                go.transform.parent = _pillarsParent;
                _pillars.Add(go);
            }

            x = 0f;
            for (int i = 0; i < _rightBlockAmountPerLine; ++i) {
                x += _rightBlockXSeparation;
                Vector3 position = new Vector3(x, _rightBlockY, _currentZPos);
                GameObject go = Instantiate(_pillarPrefab, position, Quaternion.identity);
                go.transform.parent = _pillarsParent;
                _pillars.Add(go);
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// _progressionAt is restored by SpawnLevel, so only the other counters are reset here
        /// before every pillar and platform is destroyed and the level rebuilt.
        /// </summary>
        private void OnReset() {
            _currentZPos = 0f;
            _firstPlatform = true;
            _firstProgressionPlatform = true;
            _platformCounter = 1;
            _spawningBlock = false;
            foreach (GameObject pillar in _pillars) {
                Destroy(pillar);
            }
            foreach (GameObject platform in _platforms) {
                Destroy(platform);
            }
            _platforms = new List<GameObject>();
            _pillars = new List<GameObject>();
            SpawnLevel();
        }

        #endregion

        #region Utils

        /// <summary>
        /// Height on a line through (_originalZ, _originalY) that falls tan(90° - slope) per unit
        /// of z. With 35°, tan 55° ≈ 1.428, so 10 units past _originalZ is about 14.28 lower.
        /// </summary>
        private float GetYPosition() {
            float angle = 90f - _slopeAngle;
            float distance = _currentZPos - _originalZ;
            float diff = distance * Mathf.Tan(angle * Mathf.Deg2Rad);
            return _originalY - diff;
        }

        #endregion
    }
}
