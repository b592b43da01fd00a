/*
 * Runs a puzzle window in which nine chips are dragged between nine fixed places, forming three
 * groups of three whose chip values must each add up to a target sum. Dropping a dragged chip onto
 * another chip's place swaps the two chips. Any valve whose group is touched by the swap is
 * switched off, and the arrow turns back. Turning a valve on (TurnThis with 1 to 3) checks that
 * group's sum: a wrong sum throws sparks and switches the valve off again, and a right sum turns
 * the arrow. TurnThis with 0 checks all three valves and starts the final sequence. Chip places,
 * valve states and flags are saved to and restored from the window config.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class Loc41Actions : MonoBehaviour
{
  private ObteRia.BaseWindowControl _windowControl;

  /// <summary>
  /// Both flags are saved in the config. _doAnimate makes the next SetFromConfig replay the
  /// automatic placement unless _solved is set.
  /// </summary>
  private bool _solved;
  private bool _doAnimate;

  private GameObject _yellow;
  private GameObject _red;

  /// <summary>
  /// Spark slots are indexed by CreateSparks. GetChipsVal uses slots 0 to 2 and FuseStopMove uses
  /// slots 1 and 2.
  /// </summary>
  private GameObject[] _particles = new GameObject[3];
  /// <summary>
  /// Spark slot for the next FuseStopMove. It alternates 1, 2, 1, 2 because the value is reset to 0
  /// after 2 and then incremented.
  /// </summary>
  private int _pInd;

  /// <summary>
  /// Gap between the chip and the cursor when the drag starts, so the chip does not jump under the
  /// cursor.
  /// </summary>
  private Vector2 _moveOffset;
  private GameObject _strelka;
  /// <summary>
  /// Pivot object the arrow is parented to in Awake. Every arrow rotation is applied to this object
  /// rather than to the arrow itself.
  /// </summary>
  private GameObject _anchorStrelka;

  public Vector2 squareLogicSize = new Vector2(6, 6);
  public Vector2 startPos = new Vector2(512, 384);
  public Rect areaRect = new Rect(89, 192, 862, 548);
  public Rect sqaureRect = new Rect(310, 262, 414, 414);

  /// <summary>
  /// Index into _keyPositions. It advances by one for each successful ChipPut.
  /// </summary>
  private int _curKey;
  private Chip[] _chips = new Chip[9];
  /// <summary>
  /// Index of the chip being dragged, or -1 when no drag is in progress.
  /// </summary>
  private int _chipMove = -1;
  private int _chipMove2 = -1;
  /// <summary>
  /// Local XY of the drop target used by InRange. A chip counts as dropped there within
  /// _radiusActivate units.
  /// </summary>
  private Vector2 _posRange = new Vector2(514.5f, 622.5f);
  private float animTime = 0.5f; // Длительность анимации сварки
  private float tmMove = 0.5f; // Длительность анимации движения элементов
  private float tmMoveQuick = 0.1f; // Длительность анимации движения элементов
  private float _radiusActivate = 40;

  /// <summary>
  /// Target sums per group: group g covers places g*3 to g*3+2 and is checked against _resSum[g].
  /// </summary>
  private int[] _resSum = new int[]{0x37, 0x50, 0x24 };
  /// <summary>
  /// Indexed by place number. Each entry holds the index of the chip now at that place and the
  /// place's fixed local position.
  /// </summary>
  private Place[] _places = new Place[9];
  /// <summary>
  /// Only element [0] of each entry is read, by ChipIsRight, as the chip index expected for the
  /// current _curKey.
  /// </summary>
  int[][] _keyPositions = new int[][]
  {
    new int[]
    {
      3,
      1
    },
    new int[]
    {
      11,
      1
    },
    new int[]
    {
      6,
      1
    },
    new int[]
    {
      14,
      1
    },
    new int[]
    {
      0,
      1
    },
    new int[]
    {
      17,
      1
    },
    new int[]
    {
      19,
      1
    }
  };


  /// <summary>
  /// Per valve i (0 to 2): _range is the valve state read by GetCountToggleOn, _controls is its
  /// clickable collider, and _togglesControl is fetched but not read in this class.
  /// </summary>
  ObteRia.BaseMasterInterfaceControl[] _range = new ObteRia.BaseMasterInterfaceControl[3];
  ObteRia.BaseMasterInterfaceControl[] _controls = new ObteRia.BaseMasterInterfaceControl[3];
  ObteRia.BaseMasterInterfaceControl[] _togglesControl = new ObteRia.BaseMasterInterfaceControl[3];
  ObteRia.BaseMasterInterfaceControl BigOn;
  private bool _finalMoveStarted;

  private class Chip
  {    
    /// <summary>
    /// Shared by all chips and read by GetLogXY. It is never assigned in this class.
    /// </summary>
    public static Vector2 cellSize;

    public int ind;
    /// <summary>
    /// Place index the chip occupies. It is the inverse of Place.numChip, so both must be updated
    /// together.
    /// </summary>
    public int num;
    public GameObject go;
    public Vector2 logicSize;
    public Vector3 initPos; // Локальная позиция по нулям. Поэтому если уже перемещали эти кнопки в окне, тоготовая начальная позиция не будет играть роли    
    public int value;
    public Vector3 currPos; // Локальная позиция от нуля
    public Vector2 ltPos;

    public Chip()
    {
    }

    /// <summary>
    /// Builds a chip whose initial and current positions both come from the object's current local
    /// position. ind, num and value keep their defaults.
    /// </summary>
    public static Chip Create(GameObject ingo)
    {
      return new Chip()
      {
        go = ingo,
        initPos = ingo.transform.localPosition,
        currPos = ingo.transform.localPosition
      };
    }

    public void PosGOtoCurrent()
    {
      go.transform.localPosition = currPos;
    }
  }

  private class Place
  {
    public int numChip;
    public Vector3 posChip;

    public Place()
    {
    }
  }

  void OnEnable()
  {
    ObteRia.Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
    ObteRia.Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
    ObteRia.Msg.AddListener(gameObject, "ChipMouseUp", ChipMouseUp);
    ObteRia.Msg.AddListener(gameObject, "TurnThis", TurnThis);    
    ObteRia.Msg.AddListener("QuickSolve", QuickSolve);    
  }

  void OnDisable()
  {
    ObteRia.Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
    ObteRia.Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
    ObteRia.Msg.RemoveListener(gameObject, "ChipMouseUp", ChipMouseUp);
    ObteRia.Msg.RemoveListener(gameObject, "TurnThis", TurnThis);    
    ObteRia.Msg.RemoveListener("QuickSolve", QuickSolve);
  }

  private void ShuffleChips(ref Chip[] mas,int f=0 )
  {
    System.Random r = new System.Random();
    // For each i from f, swaps place numbers with a random j. Next's upper bound is exclusive, so
    // j stays in f..mas.Length-2.
    for (int i = f; i < mas.Length; i++)
    {
      // Кто будет меняться
      int j = r.Next(f, mas.Length - 1);

      // Меняем местами номера       
      int z = mas[j].num;
      mas[j].num = mas[i].num;
      mas[i].num = z;
    }
    // Устанавливаем позиции объектов вместе с позициями местами их изображений    
    for (int i = 0; i < 9; i++)
    {
      // Moves every chip to the position of its new place and makes that its resting position.
      mas[i].go.transform.localPosition = _places[_chips[i].num].posChip;
      mas[i].currPos = _places[_chips[i].num].posChip;
      mas[i].initPos = _places[_chips[i].num].posChip;
    }
    // Запоминаем получившиеся позиции    
    for (int i = 0; i < 9; i++)
    {
      // Rebuilds the place-to-chip map from the shuffled chip places.
      _places[mas[i].num].numChip = i;
    }
  }

  private int GetChipsVal(int prs)
  {
    // For example, prs = 1 sums the values of the chips at places 3, 4 and 5.
    int res = prs * 3;
    int sum = 0;
    for (int i = res; i < res + 3; i++)
    {
      sum += _chips[_places[i].numChip].value;
    }

    // Если сумма неверна
    if (sum != _resSum[prs])
    {
      // Эффект сварки
      for (int i = res; i < res + 3; i++)
      {
        // One spark per place of the group, in slots 0 to 2. Sparks start only when the sum is
        // wrong, but the sum is returned either way.
        StartCoroutine(CreateSparks(i - res, _places[i].numChip));
      }
    }
    return sum;
  }

  /// <summary>
  /// Counts valves by their _range state, not by the collider state in _controls.
  /// </summary>
  private int GetCountToggleOn()
  {
    int onCount = 0;
    for (int i = 0; i < 3; i++)
    {
      if (_range[i].interfaceEnabled)
      {
        onCount++;
      }
    }
    return onCount;
  }

  public void Awake()
  {
    _windowControl = gameObject.GetComponent<ObteRia.BaseWindowControl>();
    for (int i = 0; i < 3; i++)
    {
      // Valve controls are found by name: On1Collider, On1 and ToggleOn1, through On3.
      _controls[i] = (ObteRia.BaseMasterInterfaceControl)this._windowControl.GetInterfaceControl("On" + (i + 1) + "Collider");
      _range[i] = (ObteRia.BaseMasterInterfaceControl)this._windowControl.GetInterfaceControl("On" + (i + 1));
      _togglesControl[i] = (ObteRia.BaseMasterInterfaceControl)this._windowControl.GetInterfaceControl("ToggleOn" + (i + 1));
    }
    BigOn = (ObteRia.BaseMasterInterfaceControl)this._windowControl.GetInterfaceControl("BigOn");
    for (int i = 0; i < 9; i++)
    {
      ObteRia.BaseMasterInterfaceControl baseMasterInterfaceControl = (ObteRia.BaseMasterInterfaceControl)this._windowControl.GetInterfaceControl("Chip" + i);
      _chips[i] = new Chip();
      this._chips[i].ind = i;
      this._chips[i].num = i;
      // The chip value is the object name without its first character, so the rest of the name
      // must be an integer or Convert throws.
      this._chips[i].value = Convert.ToInt32(baseMasterInterfaceControl.gameObject.name.Substring(1));
      this._chips[i].go = baseMasterInterfaceControl.gameObject;
      this._chips[i].initPos = baseMasterInterfaceControl.gameObject.transform.localPosition;
      this._chips[i].currPos = baseMasterInterfaceControl.gameObject.transform.localPosition;
      _places[i] = new Place();
      _places[i].numChip = i;
      // Places take the chips' design-time XY positions with z fixed at 710, so chip i starts at
      // place i.
      _places[i].posChip = new Vector3(baseMasterInterfaceControl.transform.localPosition.x, baseMasterInterfaceControl.transform.localPosition.y, 710f);
    }
    _strelka = ObteRia.BaseControl.FindChildGO(base.gameObject, "strelka", true);
    _anchorStrelka = new GameObject("anchorStrelka");
    // Запоминаем каким должен бытьугол поворота стрелки
    _anchorStrelka.transform.parent = base.gameObject.transform;
    // The pivot sits at a fixed offset from the arrow. After reparenting, rotating the pivot
    // swings the arrow around that point.
    _anchorStrelka.transform.position = _strelka.transform.position + new Vector3(20.5f, -21f, 0);

    _strelka.transform.parent = _anchorStrelka.transform;
    _anchorStrelka.transform.RotateAround(Vector3.zero, 60f); 

    _yellow = ObteRia.BaseControl.FindChildGO(base.gameObject, "yellow", true);
    _red = ObteRia.BaseControl.FindChildGO(base.gameObject, "red", true);
  }

  private void SaveToConfig()
  {
    Hashtable hashtable;
    // An existing "Saved" table is reused so that keys written elsewhere are kept.
    if (this._windowControl.iConfig.Contains("Saved"))
    {     
      hashtable = (this._windowControl.iConfig["Saved"] as Hashtable);
    }
    else
    {      
      hashtable = new Hashtable();      
      this._windowControl.iConfig.Add("Saved", hashtable);
    }

    ArrayList arrayList = new ArrayList(9);
    for (int i = 0; i < 9; i++)
    {
      // Places list is indexed by chip and holds each chip's place number. SetFromConfig reads it
      // back in the same order.
      arrayList.Add(this._chips[i].num);
    }
    ObteRia.CommonExtensions.AddEx<ArrayList>(hashtable, "Places", arrayList);
    for (int i = 0; i < 3; i++)
    {
      // Toggle flags come from the collider controls, and SetFromConfig does not read them back.
      ObteRia.CommonExtensions.AddEx<bool>(hashtable, "Toggle" + i, this._controls[i].interfaceEnabled);
    }
    ObteRia.CommonExtensions.AddEx<bool>(hashtable, "solved", this._solved);
    ObteRia.CommonExtensions.AddEx<bool>(hashtable, "DoAnimate", this._doAnimate);        
    this._windowControl.SaveConfig();
  }

  private void CheckSolve()
  {
    // Fewer than three valves on means failure: BlinkIndicator(false) lights red and, if the big
    // switch is on, turns it off with an alarm.
    if (GetCountToggleOn() < 3)
    {
      StartCoroutine(BlinkIndicator(false));
      return;
    }
    else
    {
      if (!_solved)
      {
        FinalMove();
      }
    }
  }

  IEnumerator CallLocationSolved()
  {
    // 2.6 s covers the 2.5 s of success blinking, five waits of 0.5 s, before the solved action
    // fires.
    if (tmMove > 0)
    {
      yield return new WaitForSeconds(2.6f);
    }
    _windowControl.CallAction("LocationSolved");
    // Solved is recorded and saved after the action, then input blocked by FinalMove is allowed
    // again.
    _solved = true;
    SaveToConfig();
    ObteRia.Msg.Call("StartInputAllow");
  }  
  
  private void StartMove(int chipNum)
  {
    this._chipMove = chipNum;
    // Offset is computed in the window's local space, the same space Update uses to convert the
    // cursor.
    this._moveOffset = this._chips[this._chipMove].currPos - base.gameObject.transform.InverseTransformPoint(Cur.worldPos);
  }

  private void FuseStopMove(int numChip)
  {    
    // Фиксация элемента на месте
    if (this._pInd > 1)
    {
      // Keeps the slot within 1..2: 0 becomes 1, 1 becomes 2, and 2 wraps to 0 then becomes 1.
      this._pInd = 0;
    }
    this._pInd++;
    // numChip here is a place number from the iTween callback, so the spark appears at the chip
    // currently in that place.
    SoundMgr.PlaySound(null, "Loc_41/Put", false, false, 999f);    

    // Эффекты сварки
    StartCoroutine(CreateSparks(this._pInd, _places[numChip].numChip));
  }
  
  private void StopMove(int chipNum)
  {
    // A chip is finalised only if it matches one of the drag slots, and that slot is then cleared
    // to -1.
    if (chipNum == this._chipMove)
    {
      this.CheckAndPut(this._chipMove);
      this._chipMove = -1;
    }
    if (chipNum == this._chipMove2)
    {
      this.CheckAndPut(this._chipMove2);
      this._chipMove2 = -1;
    }
    // State is saved even when the chip was not being dragged.
    this.SaveToConfig();
  }

  private void ShiftChipZ(Chip ch)
  {
    // Pushes the swapped chip 50 units toward negative z before it animates to its new place.
    ch.go.transform.localPosition += new Vector3(0, 0, -50);
  }

  private void CheckAndMove(int chipNum)
  {
    Chip chip = this._chips[chipNum];
    // Only moves the object to the chip's current position. No check is made here.
    chip.PosGOtoCurrent();
  }

  private bool CheckAndPut(int chipNum)
  {
    bool isPut = false;
    Chip chip = this._chips[chipNum];
    Vector2 logXY = this.GetLogXY(chip);
    int logx =(int) logXY.x;
    int logy=(int) logXY.y;
    // A drop is accepted only when the chip is near _posRange and is the one expected by
    // _keyPositions[_curKey].
    if (this.InRange(chipNum) && this.ChipIsRight(chipNum))
    {
      isPut = true;
    }
    if (isPut)
    {
      SoundMgr.PlaySound(null, "Loc_32/Put", false, false, 999f);
      this.ChipPut(chipNum, logx, logy);      
      return true;
    }
    else
    {
      this.ChipReset(chip);      
      return false;
    }
  }

  private Vector2 GetLogXY(Chip ch)
  {
    // Converts the top-left corner to grid cells. With a 414-wide square and 6 cells, a cell is
    // 69: x at 379 gives (379-310)/69 = 1, and y at 607 gives (676-607)/69 = 1.
    int x = Mathf.RoundToInt((ch.currPos.x + ch.ltPos.x - sqaureRect.xMin) / Chip.cellSize.x);
    int y = Mathf.RoundToInt((sqaureRect.yMax - ch.currPos.y - ch.ltPos.y) / Chip.cellSize.y);
    return new Vector2(x, y);
  }

  private bool CheckAndPutLogic(Chip ch, int logx, int logy)
  {
    if (this.CheckLogic(ch, logx, logy))
    {
      return true;
    }
    else
    {
      return false;
    }
  }

  private void CheckAndDel(int chipNum)
  {
  }

  private bool InRange(int chipNum)
  {
    // Only the XY distance counts, since Vector2 conversion drops z. A chip 39 units from (514.5,
    // 622.5) is in range, and one 40 units away is not.
    if (Vector2.Distance(this._chips[chipNum].currPos, this._posRange) < this._radiusActivate)
    {
      return true;
    }
    else
    {
      return false;
    }
  }

  private bool ChipIsRight(int chipNum)
  {
    // Compares the chip index, not its place, with the expected key entry.
    if (this._keyPositions[this._curKey][0] == chipNum)
    {
      return true;
    }
    else
    {
      return false;
    }
  }

  private bool InSquare(Chip ch, int logx, int logy)
  {
    // True when the chip's full logical footprint fits inside the 6x6 grid starting at cell (logx,
    // logy).
    if (logx >= 0 && logy >= 0 && logx + ch.logicSize.x <= squareLogicSize.x && logy + ch.logicSize.y <= squareLogicSize.y)
    {
      return true;
    }
    else
    {
      return false;
    }
  }

  private bool CheckLogic(Chip ch, int logx, int logy)
  {
    return true;
  }

  private void ChipPut(int chipNum, int logx, int logy)
  {    
    // Advancing the key before the move means the next drop is checked against the next
    // _keyPositions entry.
    _curKey++;
    Chip _chip = this._chips[chipNum];
    _chip.currPos = new Vector3(_posRange.x, _posRange.y, _chip.currPos.z);
    ChipGo(_chip);
  }

  private void ChipReset(Chip ch)
  {
    // The chip is sent back to the resting position of the place it now owns, which may have
    // changed during a swap.
    ch.currPos = Sprt.ReplaceZ(ch.initPos, ch.currPos);
    ChipGo(ch, true);
  }

  private void ChipGo(Chip ch, bool goBack = false)
  {
    float t;
    Vector3 vect;
    // Returning uses the slower linear tween to initPos. Putting uses the quick ease-out tween to
    // currPos XY at the resting z. Both call FuseStopMove with the place number on completion.
    if (goBack)
    {
      t = this.tmMove;
     iTween.MoveTo(ch.go, iTween.Hash(
       "name", 
       "PutChip",
       "isLocal",
       true,
       "position",
       ch.initPos,
       "easetype",
       iTween.EaseType.linear,
       "time",
       t,
       "oncomplete",
       "FuseStopMove",
       "oncompleteparams",
       ch.num,
       "oncompletetarget",
       base.gameObject));
    }
    else
    {
      t = this.tmMoveQuick;
      vect = new Vector3(ch.currPos.x, ch.currPos.y, ch.initPos.z);
      iTween.MoveTo(ch.go, iTween.Hash(
        "name",
        "PutChip",
        "isLocal",
        true,
        "position",
        vect,
        "easetype",
        iTween.EaseType.easeOutQuad,
        "time",
        t,
        "oncomplete",
        "FuseStopMove",
        "oncompleteparams",
        ch.num,
        "oncompletetarget",
        base.gameObject));
    }
  }

  private IEnumerator SoundAfterMove()
  {    
    yield return new WaitForSeconds(0.2f);
  }

  // Итоговое движение
  private void FinalMove()
  {    
    // Guards against a second run, since both SetFromConfig and CheckSolve can reach FinalMove.
    if (_finalMoveStarted)
    {
      return;
    }
    _finalMoveStarted = true;
    // Input stays blocked until CallLocationSolved sends StartInputAllow.
    ObteRia.Msg.Call("StopInputAllow");
    this.StartCoroutine(BlinkIndicator(true));    
    this.StartCoroutine(CallLocationSolved());    
  }

  // Расстановка кнопок при следующем заходе в локацию
  private IEnumerator SetInPlaces()
  {
    ObteRia.Msg.Call("StopInputAllow");
    // Puts chip i back on place i, the state that SetInPlaces treats as the solution, and saves it
    // before any animation.
    for (int i = 0; i < 9; i++)
    {
      _chips[i].num = i;
      _chips[i].initPos = _places[i].posChip;
      _chips[i].currPos = _places[i].posChip;
    }
    for (int i = 0; i < 9; i++)
    {
      _places[this._chips[i].num].numChip = i;
    }
    SaveToConfig();
    for (int i = 0; i < 9; i++)
    {            
      // All nine chips glide to their places over 1 s, and the next wait of 1.2 s lets them
      // finish.
      iTween.MoveTo(this._chips[i].go, iTween.Hash("position", this._chips[i].initPos, "isLocal", true, "easetype", iTween.EaseType.linear, "time", 1f));
    }
    yield return new WaitForSeconds(1.2f);
    for(int i=0; i<3; i++)
    {            
     // Valve actions are triggered by name, as if the player had switched them on.
     _windowControl.CallAction("ToggleOn" + (i + 1));
    }
    yield return new WaitForSeconds(0.2f);
    _windowControl.CallAction("EnableBig");
    // FinalMove starts the blink and the delayed solved call, and the state is saved again.
    FinalMove();
    SaveToConfig();
  }

  // Выключение текущего вентиля
  private IEnumerator ToggleSwitchOff(int prs)
  {
    // Only the valve state is turned off here. Callers re-enable the collider themselves so the
    // valve can be used again.
    _range[prs].ChangeEnabled(false, false, false, true, true);        
    yield return new WaitForSeconds(0.6f);
  }

  // Включение вентиля
  private IEnumerator ToggleSwitchOn(int prs)
  {
    prs--; // Чтобы правильно работал индекс массива
    yield return new WaitForSeconds(0.01f);
    
    // Если при включении баланс неправильный, то возвращаемся в прежнее положение
    if (this._resSum[prs] != GetChipsVal(prs))
    {
      // GetChipsVal has already started sparks for a wrong sum. The collider is re-enabled and the
      // valve is switched back off.
      this._controls[prs].ChangeEnabled(true, true, false, true, true);
      StartCoroutine(ToggleSwitchOff(prs));
    }
    else
    {            
      // A correct valve turns the arrow 30 degrees negative. CheckToggle turns it back by a
      // positive 30 for each valve switched off.
      RotateArrow(-30, "rotateArrow" + prs, string.Empty, 1f);
    }
    SaveToConfig();
  }
  
  // Эффекты электросварки
  private IEnumerator CreateSparks(int ind, int numChip)
  {
    // Sparks appear 50 units to the right of the chip.
    Vector3 pos = _chips[numChip].currPos + new Vector3(50, 0, 0);
    GameObject prefab = Resources.Load("Particles/ElectricSparks") as GameObject;
    if (prefab == null && ObteRia.Stat.isDebug)
      Debug.LogError("Not found prefab");
    _particles[ind] = (GameObject)Instantiate(prefab);
    // Overlapping sparks may share a slot, so each one stops and destroys its own particles.
    GameObject particle = _particles[ind];
    _particles[ind].transform.parent = gameObject.transform;
    _particles[ind].transform.localPosition = pos;
    ObteRia.CommonExtensions.StartParticlesEmit(_particles[ind]);
    SoundMgr.PlaySound(null, "ElectroSparks", false, false, 999f);
    // Emission runs for animTime - 0.3 = 0.2 s, then the object lives 0.3 s more so the particles
    // can fade before it is destroyed.
    yield return new WaitForSeconds(animTime - 0.3f);
    ObteRia.CommonExtensions.StopParticlesEmit(particle, false);
    yield return new WaitForSeconds(0.3f);
    Destroy(particle);
  }

  // Мигание индикатора
  IEnumerator BlinkIndicator(bool _rightState)
  {
    // ошибка
    if (!_rightState)
    {
      // The red light is turned on here and is turned off only by the success branch.
      _red.renderer.enabled = true;
      if (BigOn.interfaceEnabled)
      {
        _windowControl.CallAction("DisableBig");
      SoundMgr.PlaySound(null, "Loc_41/Alarm", false, false, 999f);
      }
    }
    // всё верно
    else
    {
      // The yellow light goes off and on three times at 0.5 s intervals and ends on. The red light
      // is cleared last.
      _yellow.renderer.enabled = false;
      yield return new WaitForSeconds(0.5f);
      _yellow.renderer.enabled = true;

      yield return new WaitForSeconds(0.5f);
      _yellow.renderer.enabled = false;

      yield return new WaitForSeconds(0.5f);
      _yellow.renderer.enabled = true;

      yield return new WaitForSeconds(0.5f);
      _yellow.renderer.enabled = false;

      yield return new WaitForSeconds(0.5f);
      _yellow.renderer.enabled = true;

      _red.renderer.enabled = false;
    }
  }


  public void Update()
  {
    Vector2 a;

    // While a chip is dragged, it follows the cursor each frame, keeping the offset captured in
    // StartMove.
    if (this._chipMove != -1)
    {
      a = Cur.worldPos;
      a = base.gameObject.transform.InverseTransformPoint(a);
      // The dragged chip's z is forced to 100, apart from the resting z of 710.
      this._chips[this._chipMove].currPos = Sprt.ReplaceZ(a + this._moveOffset, 100f);
      this.CheckAndMove(this._chipMove);
    }
  }

  private void RotateArrow(float angle, string name, string easetype, float time)
  {        
    // Stopping a running tween of the same name keeps rotations from stacking.
    iTween.StopByName(_anchorStrelka, name);    
    iTween.RotateAdd(_anchorStrelka, iTween.Hash(
      "name",
        name,
        "z",
        angle,
        "easetype",
        iTween.EaseType.easeOutElastic,
        "islocal",
        true,
        "time",
        time));      
  }

  // Выключение вентиля, к которому относится кнопка, если он включён
  private int CheckToggle(int chipNum)
  {    
    // The group is the chip's place divided by 3, so a chip at place 7 belongs to valve 2.
    int numToggle = this._chips[chipNum].num / 3;
    if (_range[numToggle].interfaceEnabled)
    {
      //{{{означает, что вентиль выключается}}}
      if (BigOn.interfaceEnabled)
      {
        _windowControl.CallAction("DisableBig");
      }
      // Same switch-off sequence as a failed ToggleSwitchOn. A return of 1 tells the caller to
      // turn the arrow back once.
      _controls[numToggle].ChangeEnabled(true, true, false, true, true);
      StartCoroutine(ToggleSwitchOff(numToggle));
      return 1;
    }
    return 0;

  }

  private void SetFromConfig(object paramHash)
  {        
    // Without a "Saved" entry, chips keep their Awake layout and both flags stay false.
    if (this._windowControl.iConfig.Contains("Saved"))
    {
      Hashtable hashtable = this._windowControl.iConfig["Saved"] as Hashtable;
      ArrayList arrayList = hashtable["Places"] as ArrayList;
      for (int i = 0; i < 9; i++)
      {
        _chips[i].num = (int)arrayList[i];
        this._chips[i].go.transform.localPosition = this._places[_chips[i].num].posChip;
        this._chips[i].currPos = this._places[_chips[i].num].posChip;
        this._chips[i].initPos = this._places[_chips[i].num].posChip;
      }
      for (int i = 0; i < 9; i++)
      {
        this._places[this._chips[i].num].numChip = i;
      }
      // The casts need both keys to be present in a saved table, as written by SaveToConfig.
      this._solved = (bool)hashtable["solved"];
      this._doAnimate = (bool)hashtable["DoAnimate"];
    }

    // A pending automatic placement wins over restoring the arrow. It first turns the big switch
    // off if it can be used.
    if (this._doAnimate && !this._solved)
    {
      if (BigOn.interfaceInteractive)
      {
        _windowControl.CallAction("DisableBig");
      }
      StartCoroutine(SetInPlaces());
    }
    else
    {
      // При загрузке стрелка перемещатся в нужное положение
      iTween.RotateTo(this._anchorStrelka, iTween.Hash(
        "name",
        base.name,
        "z",
        -GetCountToggleOn() * 30,
        "easetype",
        iTween.EaseType.easeOutElastic,
        "islocal",
        true,
        "time",
        0));


      // With all valves on and the big switch enabled, a solved window only relights yellow, and
      // an unsolved one runs the final sequence.
      if (GetCountToggleOn() == 3 && BigOn.interfaceEnabled)
      {
        if (this._solved)
        {
          this._yellow.renderer.enabled = true;
        }
        else
        {
          this.FinalMove();
        }
      }
    }
  }

  private void ChipMouseDown(object paramHash)
  {    
    Hashtable hashtable = paramHash as Hashtable;
    if (hashtable == null)
    {
      return;
    }
    // Sender must be the chip control. Its name, such as "Chip4", gives the chip index.
    ObteRia.BaseControl baseControl = (ObteRia.BaseControl)hashtable["Sender"];
    if (baseControl == null)
    {
      return;
    }
    string text = baseControl.iName.Replace("Chip", string.Empty);
    // Throws if the name without "Chip" is not an integer.
    int chipNum = Convert.ToInt32(text);
    this.StartMove(chipNum);
  }

  private void ChipMouseUp(object paramHash)
  {    
    Hashtable hashtable = paramHash as Hashtable;
    if (hashtable == null)
    {
      return;
    }
    ObteRia.BaseControl baseControl = (ObteRia.BaseControl)hashtable["Sender"];
    if (baseControl == null)
    {
      return;
    }
    string text = baseControl.iName.Replace("Chip", string.Empty);
    int num = Convert.ToInt32(text);
    for (int i = 0; i < this._chips.Length; i++)
    {
      Chip chip = this._chips[i];
      if (chip != this._chips[num])
      {
        // Если в нулевой позиции
        if (Vector2.Distance(chip.initPos, this._chips[num].currPos) < 30f)
        {          
         
          // Valves are checked with both chips' old places, before the swap changes them.
          int r1 = CheckToggle(num);
          int r2 = CheckToggle(chip.ind);
          int thisAngle = r1 + r2;
          // Turns the arrow back 30 degrees for each valve switched off, taking one second each.
          // With none switched off, both the angle and the time are 0.
          RotateArrow(thisAngle*30, "rotateArrow", string.Empty, thisAngle * 1f);          

          // Swaps place numbers and resting positions between the dragged chip and the chip whose
          // place it was dropped on, and updates both place entries.
          Vector3 tmpInitPos = this._chips[num].initPos;
          int tmpNum = this._chips[num].num;
          this._chips[num].num = chip.num;
          chip.num = tmpNum;
          this._chips[num].initPos = chip.initPos;
          chip.initPos = tmpInitPos;
          // The other chip is animated to the dragged chip's old place. The dragged chip is sent
          // to its new place by StopMove.
          chip.currPos = tmpInitPos;
          _places[this._chips[num].num].numChip = num;
          _places[chip.num].numChip = chip.ind;
          ShiftChipZ(chip);
          ChipGo(chip, true);
        }
      }
    }
    // StopMove either puts the chip at the drop target or returns it to its resting place.
    this.StopMove(num);
    SaveToConfig();
  }

  private void TurnThis(object paramHash)
  {
    // 0 means "check all valves". Values 1 to 3 name the valve to switch on.
    int num = ObteRia.BaseActionsParser.ParseIntFromHash(paramHash as Hashtable);
    if (num == 0)
    {
      this.CheckSolve();
      return;
    }
    StartCoroutine(this.ToggleSwitchOn(num));
  }

  private void QuickSolve()
  {
    // QuickSolve is broadcast to every loaded window, so only the open one is skipped. Its
    // _doAnimate is saved at once, and SetFromConfig replays the placement if it is left first.
    if (this.gameObject == WindowMgr.GetCurrentWindowControl().gameObject)
    {
      // Runs only when this window is the current one. The flag is saved first so that
      // SetFromConfig repeats the placement if the window is reopened before the coroutine ends.
      _doAnimate = true;
      SaveToConfig();
      this.StartCoroutine("SetInPlaces");
    }
  }
}
