/*
 * Runs a matching puzzle with twelve bullets: four sample slots (indices 0 to 3, tracked by _curS)
 * and eight challenger slots (4 to 11, tracked by _curC), with the challengers shuffled at wake.
 * The player shows bullets, cycles the challenger and presses check. Checking sweeps the laser,
 * compares the challenger's original number with _keyPositions and blinks the V or X light before
 * marking the current table line. A correct match advances to the next sample, and a correct
 * fourth line stops input and reports LocationSolved. Progress is written to the window config's
 * "Saved" table and restored by SetFromConfig, and a quick solve replays the matches in the
 * unshuffled order.
 */
using System.Collections;
using ObteRia;
using UnityEngine;
/*
 * Скролинг коробки (список позиции)
 * Лазер задается в 2 хода: левый - правый - опрос
* */

public class Loc36Actions : MonoBehaviour
{
    //для {обычного решения}
    BaseWindowControl _windowControl;
    bool _doAnimate;      //флаг анимироания (во время входа)
    bool _solved;         //флаг локации решена

    //индикаторы
    public GameObject _laserLine;     //линия лазера
    /// <summary>
    /// The check sweep moves the laser by minus this amount and then by plus this amount, so it
    /// ends where it started.
    /// </summary>
    public Vector3 _laserDisplace = new Vector3(0, 400f, 0);
    
    int _curState; //для положения в конце анимации
    int _curS = 0;  //0, 1, 2, 3: нумерация текущей стороны примера
    /// <summary>
    /// This is an index into _bullets, not a bullet number; after the shuffle, a bullet's identity
    /// is given by its number field.
    /// </summary>
    int _curC = 4;  //4, 5,..11: нумерация позиции, на которой находится челленджер   
    GameObject _goS;        //объект примера
    GameObject _goC;        //объект на челленджере
    GameObject _buttonCheck;  //кнопка
    GameObject _lightV;
    GameObject _lightX;
    GameObject _place;          //призрак челленджера
    Vector2 _placeS = new Vector2(491f, 252f);
    Vector2 _placeC = new Vector2(570f, 276f);
    /// <summary>
    /// Scale of the small copies that ChangeBulletMini places at _placeS and _placeC.
    /// </summary>
    Vector2 _bulletScale = new Vector2(0.42f, 0.42f);
    Vector2 _moveOffset;

    Hashtable _saved;

    Bullet[] _bullets = new Bullet[12];
    /// <summary>
    /// Unshuffled order captured before ShuffleMassive, used by SetInPlaces to put every bullet
    /// back at the index equal to its number.
    /// </summary>
    Bullet[] _bulletsInit = new Bullet[12];
    /// <summary>
    /// Pairs a bullet object with its original index. The index stays with the object through
    /// shuffling and is what saving and comparison use.
    /// </summary>
    private class Bullet
    {
        public GameObject go;
        public int number;

        public Bullet() { }

        public void PosGOtoCurrent()
        {
        }
    }

    float tmMove = 0.5f;
    float tmLaserMove = 1.5f;

    /// <summary>
    /// For side s the challenger matches when its number + 1 equals the first entry, so sides 0 to
    /// 3 need the bullets numbered 4 to 7.
    /// </summary>
    int[][] _keyPositions = new int[][] { new int[] { 5, 1}, new int[] { 6, 2 }, new int[] { 7, 3 }, new int[] { 8, 4 }  };

    TableState[] _lines = new TableState[4];
    /// <summary>
    /// One row of the answer table: each setter enables the number, check mark or cross for its
    /// state and records it in curState, which is saved for the current side.
    /// </summary>
    class TableState
    {
        public GameObject numLine;
        public GameObject corrLine;
        public GameObject incorrLine;

        public int curState; //0 -- не ведено, 1 -- правильно, -1 -- неправильно

        public TableState() { }

        public void setCorrectLine(bool showNumber)
        {
            SoundMgr.PlaySound(null, "Loc_36/Pen");

            numLine.renderer.enabled = showNumber;
            corrLine.renderer.enabled = true;
            incorrLine.renderer.enabled = false;

            curState = 1;
        }
        public void setInCorrectLine(bool showNumber)
        {
            SoundMgr.PlaySound(null, "Loc_36/Pen");

            numLine.renderer.enabled = showNumber;
            corrLine.renderer.enabled = false;
            incorrLine.renderer.enabled = true;

            curState = -1;
        }
        public void setLine(bool showNumber)
        {
            numLine.renderer.enabled = showNumber;
            corrLine.renderer.enabled = false;
            incorrLine.renderer.enabled = false;

            curState = 0;
        }
    }

    BaseMasterInterfaceControl _exit;//кнопка выхода

    /// <summary>
    /// Swaps each slot from f onward with a random slot drawn by Next(f, mas.Length - 1), so slots
    /// before f keep their place. Called with f = 4, the four samples stay fixed while the
    /// challengers are mixed. The array is changed in place and also returned.
    /// </summary>
    Bullet[] ShuffleMassive(Bullet[] mas, int f = 0)//перемешивание массива
    {
        System.Random _rnd = new System.Random();
        for (int i = f; i < mas.Length; i++)
        {

            int nextBulletIndex = _rnd.Next(f, mas.Length - 1);

            Bullet temp = mas[nextBulletIndex];
            mas[nextBulletIndex] = mas[i];
            mas[i] = temp;

        }
        return mas;
    }

    void CopyInitialOrder()
    {
        // Copies references, so both arrays hold the same Bullet objects and each bullet's number
        // is valid in either order.
        for (var i = 0; i < 12; i++)
        {
            _bulletsInit[i] = _bullets[i];
        }
    }

    void OnEnable()
    {
        Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.AddListener(gameObject, "CheckBullet", CheckBullet);
        Msg.AddListener(gameObject, "ChangeBullet", ChangeBullet);
        Msg.AddListener(gameObject, "EnableBulletLeft", EnableBulletLeft);
        Msg.AddListener(gameObject, "EnableBulletRight", EnableBulletRight);
        Msg.AddListener("QuickSolve", QuickSolve);
    }

    void OnDisable()
    {
        Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.RemoveListener(gameObject, "CheckBullet", CheckBullet);
        Msg.RemoveListener(gameObject, "ChangeBullet", ChangeBullet);
        Msg.RemoveListener(gameObject, "EnableBulletLeft", EnableBulletLeft);
        Msg.RemoveListener(gameObject, "EnableBulletRight", EnableBulletRight);
        Msg.RemoveListener("QuickSolve", QuickSolve);
    }

    public void Awake()
    {
        _windowControl = gameObject.GetComponent<BaseWindowControl>();

        _laserLine = BaseControl.FindChildGO(gameObject, "laserLine", true);

        _lightX = BaseControl.FindChildGO(gameObject, "light_x0020_X", true);
        _lightX.renderer.enabled = false;
        _lightV = BaseControl.FindChildGO(gameObject, "light_x0020_V", true);
        _lightV.renderer.enabled = false;

        _buttonCheck = BaseControl.FindChildGO(gameObject, "buttonCheck", true);
        _buttonCheck.renderer.enabled = false;

        // Order matters: the initial order is copied before shuffling, and InitState needs the
        // bullets and table lines to be built first.
        InitBullet();
        CopyInitialOrder();
        _bullets = ShuffleMassive(_bullets, 4);
        InitNote();
        InitState();
    }

    void InitState()
    {
        for (var i = 0; i < 12; i++)
        {
            // Every bullet starts hidden; the Enable handlers and the restore code turn them on.
            _bullets[i].go.renderer.enabled = false;
        }

        _lines[_curS].setLine(true);
    }

    void InitBullet()
    {
        string numS = string.Empty;
        for (var i = 1; i <= 12; i++)
        {
            // Builds the child-name suffix from the 1-based index: i = 3 gives "3_" and i = 12
            // gives "1_2", so the path becomes "bullets/_x0031_2".
            if (i > 9) numS = string.Empty + (i / 10) + "_" + (i % 10);
            else
                numS = string.Empty + i + "_";

            _bullets[i - 1] = new Bullet();
            _bullets[i - 1].number = i - 1;
            _bullets[i - 1].go = BaseControl.FindChildGO(gameObject, "bullets/_x003" + numS, true);
            Sprt.FadeShow(_bullets[i - 1].go, false, 1, 0.01f);
        }
    }

    void InitNote()
    {
        string numS = string.Empty;
        for (int i = 0; i < 4; i++)
        {
            numS = "_x003" + (i + 1) + "_";

            _lines[i] = new TableState();

            _lines[i].numLine = BaseControl.FindChildGO(gameObject, numS + "/" + numS, true);
            _lines[i].corrLine = BaseControl.FindChildGO(gameObject, numS + "/v", true);
            _lines[i].incorrLine = BaseControl.FindChildGO(gameObject, numS + "/x", true);

            // Only the first line shows its number at start; later lines are revealed as the
            // sample advances.
            if (i == 0)
                _lines[i].setLine(true);
            else
                _lines[i].setLine(false);
        }
    }

    void LightsTurnOff()
    {
       _lightX.renderer.enabled = false;
       _lightV.renderer.enabled = false;
    }

    /// <summary>
    /// Blinks the light twice (0.2 s on, 0.1 s off) and leaves it on, 0.6 s in all, then marks the
    /// line. A correct answer below side 3 moves to the next sample. On side 3, _curS stays put, so
    /// after the 0.3 s pause CheckSolve can see the fourth line's check mark.
    /// </summary>
    IEnumerator IndicatorStateOn( GameObject indicator, bool correct)
    {
        indicator.renderer.enabled = true;
        yield return new WaitForSeconds(0.2f);
        indicator.renderer.enabled = false;
        yield return new WaitForSeconds(0.1f);
        indicator.renderer.enabled = true;
        yield return new WaitForSeconds(0.2f);
        indicator.renderer.enabled = false;
        yield return new WaitForSeconds(0.1f);
        indicator.renderer.enabled = true;
        if (correct)
        {
            _lines[_curS].setCorrectLine(false);
            if (_curS < 3)
            {
                _curS++;
                StartCoroutine(NextBulletSampler());
            }
        }
        else
        {
            _lines[_curS].setInCorrectLine(true);
        }
        yield return new WaitForSeconds(0.3f);
        CheckSolve();
        SaveToConfig();
    }

    /// <summary>
    /// Maps a saved bullet number to its index in the current order; returns 4 when no bullet has
    /// that number.
    /// </summary>
    int FindBulletAtNumber(int ind)
    {
        for (int i = 0; i < _bullets.Length; i++)
        {
            if (_bullets[i].number == ind)
                return i;
        }
        return 4; //пусть будет так
    }

    /// <summary>
    /// Creates the "Saved" table on first use and rewrites every key each time, so SetFromConfig
    /// can read all of them together. haveBulletL and haveBulletR record whether the current sample
    /// and challenger are shown.
    /// </summary>
    void SaveToConfig()
    {
        _saved = _windowControl.iConfig["Saved"] as Hashtable;
        if (_saved == null)
        {
            _saved = new Hashtable();
            _windowControl.iConfig.AddEx("Saved", _saved);
        }
        _saved.AddEx("curS", _curS);
        _saved.AddEx("curState", _lines[_curS].curState);
        _saved.AddEx("curC", _bullets[_curC].number);
        _saved.AddEx("lightV", _lightV.renderer.enabled);
        _saved.AddEx("lightX", _lightX.renderer.enabled);
        _saved.AddEx("haveBulletL", _bullets[_curS].go.renderer.enabled);
        _saved.AddEx("haveBulletR", _bullets[_curC].go.renderer.enabled);
        _saved.AddEx("solved", _solved);
        _saved.AddEx("DoAnimate", _doAnimate);
        _windowControl.SaveConfig();
    }

   /// <summary>
   /// Solving needs the last side reached and its line marked correct; the _solved test keeps
   /// FinalMove from running a second time.
   /// </summary>
   void CheckSolve()
    {
        //проверка решения
        if (_curS < 3) //комбинации последней буквы
            return;
       if(_lines[3].corrLine.renderer.enabled)
            if (!_solved)
                FinalMove();
    }

    /// <summary>
    /// Rebuilds the table from saved values. All lines before _curS are marked correct, and the
    /// current line is marked wrong or, on the last side, correct, according to the saved state.
    /// </summary>
    void RecoverState()
    {

        InitState();

        for (int i = 0; i < _curS; i++)
        {
            _lines[i].setCorrectLine(false);
        }

        if (_curState == -1)
            _lines[_curS].setInCorrectLine(true);
        else
            if (_curState == 1 && _curS == 3)
                _lines[3].setCorrectLine(false);
    }

    IEnumerator CallLocationSolved()
    {
        // With tmMove at 0.5, the one-second pause runs before the solve is reported; the flag is
        // then set and saved, and input is handed back.
        if (tmMove > 0)
        {
            yield return new WaitForSeconds(1f);
        }
        _windowControl.CallAction("LocationSolved");
        _solved = true;
        SaveToConfig();
        Msg.Call("StartInputAllow");
    }

    /// <summary>
    /// Sweeps the laser down and back over 1.5 s per leg, waiting an extra 0.1 s after each leg so
    /// the tween ends before the next step. The check button stays lit for the whole sweep.
    /// </summary>
    IEnumerator LaserScaning()
    {
        _buttonCheck.renderer.enabled = true;
        SoundMgr.PlaySound(null, "Loc_36/LaserCheck");
        iTween.MoveAdd(_laserLine, iTween.Hash(
         "amount", -_laserDisplace,
         "easetype", iTween.EaseType.linear,
         "time", tmLaserMove));
        yield return new WaitForSeconds(tmLaserMove + 0.1f);

        SoundMgr.PlaySound(null, "Loc_36/LaserCheck");
        iTween.MoveAdd(_laserLine, iTween.Hash(
         "amount", _laserDisplace,
         "easetype", iTween.EaseType.linear,
         "time", tmLaserMove));

        yield return new WaitForSeconds(tmLaserMove + 0.1f);
        StartCoroutine(CompareBullets());
        _buttonCheck.renderer.enabled = false;
    }

    IEnumerator CompareBullets()
    {
        // Compares the challenger's original number, not its index, so the shuffle does not change
        // which bullet is correct. For example, on side 0 a challenger numbered 4 gives 5, which
        // matches.
        if (_keyPositions[_curS][0] == _bullets[_curC].number + 1)
            StartCoroutine(IndicatorStateOn(_lightV, true));
        else
            StartCoroutine(IndicatorStateOn(_lightX, false));

        // Input, stopped by CheckBullet, comes back after 1.1 s, which is past the 0.6 s blink.
        yield return new WaitForSeconds(1.1f);
        Msg.Call("StartInputAllow");
    }

    void FinalMove()
    {
        Msg.Call("StopInputAllow");
        StartCoroutine(CallLocationSolved());
    }

    /// <summary>
    /// Replaces the small copy on one side: the old copy is destroyed, and a clone of the given
    /// bullet is placed, parented and scaled. isSample picks the left sample spot or the right
    /// challenger spot.
    /// </summary>
    void ChangeBulletMini(GameObject go, bool isSample)
    {
        if (isSample)
        {
            Destroy(_goS);
            _goS = Instantiate(go, _placeS, Quaternion.identity) as GameObject;
            _goS.transform.parent = gameObject.transform;
            _goS.transform.localPosition = _placeS;
            _goS.transform.localScale = _bulletScale;
        }
        else
        {
            Destroy(_goC);
            _goC = Instantiate(go, _placeC, Quaternion.identity) as GameObject;
            _goC.transform.parent = gameObject.transform;
            _goC.transform.localPosition = _placeC;
            _goC.transform.localScale = _bulletScale;
        }
    }

    /// <summary>
    /// Runs after _curS has been raised, so _curS - 1 is the sample just matched. It fades that
    /// sample and the small copy out, swaps in the new sample and fades both back in.
    /// </summary>
    IEnumerator NextBulletSampler()
    {
        LightsTurnOff();


        Sprt.FadeShow(_bullets[_curS - 1].go, false, 1, 0.1f);
        Sprt.FadeShow(_goS, false, 1, 0.1f);

        yield return new WaitForSeconds(0.1f);

        ChangeBulletMini(_bullets[_curS].go, true);

        Sprt.FadeShow(_bullets[_curS].go, true, 1, 0.1f);
        Sprt.FadeShow(_goS, true, 1, 0.1f);

        yield return new WaitForSeconds(0.1f);
        _lines[_curS].setLine(true);

    }

    IEnumerator NextBulletChallenger()
    {
        LightsTurnOff();
        _bullets[_curC].go.renderer.enabled = false;
        // Needs a small challenger copy already made by ChangeBulletMini, since _goC is only set
        // there.
        _goC.renderer.enabled = false;

        // The challenger index cycles through 4 to 11: from 11 it becomes 12 and wraps to 4.
        _curC++;
        if (_curC == 12)
            _curC = 4;

        ChangeBulletMini(_bullets[_curC].go, false);
        _bullets[_curC].go.renderer.enabled = true;
        _goC.renderer.enabled = true;

        yield return new WaitForSeconds(0.1f);
        SaveToConfig();

    }

    /// <summary>
    /// Replays the remaining matches automatically. The unshuffled order is restored and the
    /// challenger is set to _curS + 4, which then matches the key for each side.
    /// </summary>
    IEnumerator SetInPlaces()//первоначальная расстановка типа какие буквы в игре 
    {
        Msg.Call("StopInputAllow");
        Msg.Call("StopInputAllow");

        // The number is taken before the reorder. Afterwards the bullet at index temp is that same
        // object, so the one faded out is the challenger that was on screen.
        int temp = _bullets[_curC].number;

        for (var i = 0; i < 12; i++)
        {
            _bullets[i] = _bulletsInit[i];
        }

        _curC = _curS + 4;
        LightsTurnOff();


        Sprt.FadeShow(_bullets[temp].go, false, 1, 0.1f);
        Sprt.FadeShow(_goC, false, 1, 0.1f);

        yield return new WaitForSeconds(0.11f);

        ChangeBulletMini(_bullets[_curC].go, false);

        Sprt.FadeShow(_bullets[_curC].go, true, 1, 0.1f);
        Sprt.FadeShow(_goC, true, 1, 0.1f);
        yield return new WaitForSeconds(0.11f);

        // Each pass runs one comparison, waits 0.6 s for the blink, and moves the challenger on
        // for sides up to 2; the last side is only compared.
        for (int i = _curS; i < 4; i++)
        {
            SoundMgr.PlaySound(null, "Loc_36/Rotate");

            StartCoroutine(CompareBullets());

            yield return new WaitForSeconds(0.6f);
            if (i <= 2)
            {
                StartCoroutine(NextBulletChallenger());
                yield return new WaitForSeconds(0.5f);
                SaveToConfig();
            }
        }
        Msg.Call("StartInputAllow");
    }

    /// <summary>
    /// Restores the state saved by SaveToConfig. Values are read with direct casts, so every key
    /// must be present once "Saved" exists.
    /// </summary>
    void SetFromConfig(object paramHash)
    {
        if (_windowControl.iConfig.Contains("Saved"))
        {
            _saved = _windowControl.iConfig["Saved"] as Hashtable;
            if (_saved != null)
            {
                _curS = (int)_saved["curS"];
                _curState = (int)_saved["curState"];
                // The saved value is a bullet number because Awake reshuffles on every load; it is
                // mapped back to the bullet's new index.
                _curC = FindBulletAtNumber((int)_saved["curC"]);
                _lightV.renderer.enabled = (bool)_saved["lightV"];
                _lightX.renderer.enabled = (bool)_saved["lightX"];
                _solved = (bool)_saved["solved"];
                _doAnimate = (bool)_saved["DoAnimate"];

                RecoverState();

                if ((bool)_saved["haveBulletL"])
                {
                    _bullets[_curS].go.renderer.enabled = true;
                    ChangeBulletMini(_bullets[_curS].go, true);
                }

                if ((bool)_saved["haveBulletR"])
                {
                    _bullets[_curC].go.renderer.enabled = true;
                    ChangeBulletMini(_bullets[_curC].go, false);
                }
            }
        }
        // A pending quick solve, flagged and saved by QuickSolve, is replayed on entry unless the
        // puzzle is already solved. Otherwise the restored state is checked in case it already
        // completes the puzzle.
        if (_doAnimate && !_solved)
        {
            StartCoroutine(SetInPlaces());
        }
        else
        {
            CheckSolve();
        }
    }

    void ChangeBullet(object paramHash)
    {
        Hashtable htParm = paramHash as Hashtable;
        if (htParm == null) return;
        BaseControl ctrl = (BaseControl)htParm["Sender"];
        if (ctrl == null) return;

        SoundMgr.PlaySound(null, "Loc_36/Rotate");

        // Changing the challenger only moves to the next slot; nothing is compared until
        // CheckBullet.
        StartCoroutine(NextBulletChallenger());
    }

    void CheckBullet(object paramHash)
    {
        // Input stays off until CompareBullets re-enables it after the sweep.
        Msg.Call("StopInputAllow");
        SoundMgr.PlaySound(null, "Loc_36/ButtonPressed");
        LightsTurnOff();
        StartCoroutine(LaserScaning());
    }

    /// <summary>
    /// Shows the current sample first; once it is visible, further presses show the challenger
    /// instead. EnableBulletRight does the mirror of this.
    /// </summary>
    void EnableBulletLeft(object paramHash)
    {
        if (_bullets[_curS].go.renderer.enabled)
        {
            _bullets[_curC].go.renderer.enabled = true;
            ChangeBulletMini(_bullets[_curC].go, false);
        }
        else
        {
            _bullets[_curS].go.renderer.enabled = true;
            ChangeBulletMini(_bullets[_curS].go, true);
        }
        SaveToConfig();
    }
    void EnableBulletRight(object paramHash)
    {
        if (_bullets[_curC].go.renderer.enabled)
        {
            _bullets[_curS].go.renderer.enabled = true;
            ChangeBulletMini(_bullets[_curS].go, true);
        }
        else
        {
            _bullets[_curC].go.renderer.enabled = true;
            ChangeBulletMini(_bullets[_curC].go, false);
        }
        SaveToConfig();
    }

    void QuickSolve()
    {
        //Don't let Animation coroutine run when other window is visible; only the shown one
        //saves the flag, so the skip of another game does not solve this one on its next entry
        if (gameObject == WindowMgr.GetCurrentWindowControl().gameObject)
        {
            // Setting and saving the flag makes SetFromConfig replay SetInPlaces if the window is
            // entered again before the puzzle is solved.
            _doAnimate = true;

            SaveToConfig();

            StartCoroutine("SetInPlaces");
        }
    }
}
