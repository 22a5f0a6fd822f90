/*
 * Keeps the game's clock on top of Unity's: pause freezes Unity time through Time.timeScale, while
 * timeScale combines a game factor and a skill factor into one multiplier used by deltaTime. Each
 * factor setter divides out its old value and multiplies in the new one, so the two stay
 * independent, and a value near zero pauses that factor instead. Reset returns every scale to 1.
 */
using UnityEngine;

public static class GameTime
{
    // Game Time
    static float _time = 0;
    public static float time
    {
        get
        {
            return _time;
        }
        set
        {
            _time = value;
        }
    }

    // Unity Time
    static float _unityTime = 0;
    public static float unityTime
    {
        get
        {
            return _unityTime;
        }
        set
        {
            _unityTime = value;
        }
    }

    static bool _gamePause = false;
    static bool _skillPause = false;
    static bool _unityGamePause = false;
    public static bool pause
    {
        get
        {
            return _unityGamePause;
        }
        set
        {
            _unityGamePause = value;
            if (_unityGamePause)
            {
                Time.timeScale = 0;
            }
            else
            {
                // Unpausing restores the last value given to unityTimeScale, not necessarily 1.
                Time.timeScale = _unityTimeScale;
            }
        }
    }

    public static float timeScale
    {
        get
        {
            if (_gamePause || _skillPause)
            {
                return 0;
            }
            return _timeScale;
        }
    }

    public static float deltaTime
    {
        get
        {
            return Time.deltaTime * timeScale;
        }
    }

    static float _unityTimeScale = 1.0f;
    public static float unityTimeScale
    {
        get
        {
            // Reads Time.timeScale, so it returns 0 while paused even though the stored value is
            // kept.
            return Time.timeScale;
        }
        set
        {
            _unityTimeScale = value;
            Time.timeScale = _unityTimeScale;
        }
    }

    static float _timeScale = 1.0f;

    static float _gameTimeScale = 1.0f;
    public static float gameTimeScale
    {
        get
        {
            return _gameTimeScale;
        }
        set
        {
            // E.g. with _timeScale 2 and game factor 2, setting 0 pauses, divides _timeScale back
            // to 1 and resets the factor to 1; a later 3 gives 1 / 1 × 3 = 3.
            if (value <= 0.000001f)
            {
                _gamePause = true;
                _timeScale /= _gameTimeScale;
                _gameTimeScale = 1.0f;
            }
            else
            {
                _gamePause = false;
                _timeScale /= _gameTimeScale;
                _timeScale *= value;
                _gameTimeScale = value;
            }
        }
    }

    static float _skillTimeScale = 1.0f;
    public static float skillTimeScale
    {
        get
        {
            return _skillTimeScale;
        }
        set
        {
            if (value <= 0.000001f)
            {
                _skillPause = true;
                _timeScale /= _skillTimeScale;
                _skillTimeScale = 1.0f;
            }
            else
            {
                _skillPause = false;
                // Same bookkeeping for skills: with _timeScale 2 and skill factor 1, setting 0.5
                // gives 2 / 1 × 0.5 = 1.
                _timeScale /= _skillTimeScale;
                _timeScale *= value;
                _skillTimeScale = value;
            }
        }
    }

    public static void Reset()
    {
        time = 0;
        unityTime = 0;

        unityTimeScale = 1;

        _gamePause = false;
        _skillPause = false;
        _unityGamePause = false;
        _timeScale = 1.0f;
        _gameTimeScale = 1.0f;
        _skillTimeScale = 1.0f;
    }
}
