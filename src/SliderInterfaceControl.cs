using UnityEngine;

/// <summary>
/// Реализация интерфейсного элемента регулятора (слайдера)
/// </summary>
public class SliderInterfaceControl : MasterInterfaceControl
{
    /// <summary>
    /// Отступ краёв для слайдера
    /// </summary>
    private const int sliderOffset = 25;

    /// <summary>
    /// Текущее значение ползунка регулятора (0-1)
    /// </summary>
    public float iValue;

    /// <summary>
    /// конструктор.
    /// </summary>
    public SliderInterfaceControl()
    {

    }

    /// <summary>
    /// Метод, возвращающий желаемый класс компонента логики элемента интерфейса
    /// </summary>
    /// <param name="receiver">Объект, для которого надо создавать компонент</param>
    /// <returns>Компонент.</returns>
    protected override ObteRia.BaseInteractiveControl AddInteractiveControl(GameObject receiver)
    {
        // Reuses an existing DragMouseInteractiveControl on the receiver, so calling this again
        // never stacks a second drag component.
        DragMouseInteractiveControl result = receiver.GetComponent<DragMouseInteractiveControl>();
        if (result == null)
        {
            result = receiver.AddComponent<DragMouseInteractiveControl>();
        }
        return result;
    }

    /// <summary>
    /// действия при реакции на указатель мыши. (событие)
    /// </summary>
    protected override void DoMouseEnter()
    {
        // The cursor is tuned by this control's iName, so controls with the same name show the
        // same cursor.
        TuneCursor(iName);

        // звук
        SoundMgr.PlaySound(null, "ButtonCursorUp");

        // передаём действие
        CallAction("MouseEnter");
    }

    /// <summary>
    /// действия при снятии реакции с указателя мыши. (событие)
    /// </summary>
    protected override void DoMouseExit()
    {
        Cur.Set(Cur.Types.Default);

        // передаём действие
        CallAction("MouseExit");
    }

    /// <summary>
    /// действия при нажатии на кнопку мыши. (событие)
    /// </summary>
    protected override void DoMouseDown()
    {
        TuneCursor(iName);

        // звук
        SoundMgr.PlaySound(null, "ButtonPressed");

        // передаём действие
        CallAction("MouseDown");
    }

    /// <summary>
    /// действия при отжатии кнопки мыши. (событие)
    /// </summary>
    protected override void DoMouseUp()
    {
        Cur.Set(Cur.Types.Default);

        // передаём действие
        CallAction("MouseUp");
    }

    protected override void DoMouseDownWrong()
    {
        TuneCursor(iName);

        // звук
        SoundMgr.PlaySound(null, "ButtonPressed");

        // передаём действие
        CallAction("MouseDownWrong");
    }

    protected override void DoMouseDownStar()
    {
        TuneCursor(iName);

        // звук
        SoundMgr.PlaySound(null, "ButtonPressed");

        // передаём действие
        CallAction("MouseDownStar");
    }

    protected override void DoMouseUpWrong()
    {
        Cur.Set(Cur.Types.Default);

        // передаём действие
        CallAction("MouseUpWrong");
    }

    protected override void DoMouseUpStar()
    {
        Cur.Set(Cur.Types.Default);

        // передаём действие
        CallAction("MouseUpStar");
    }

    /// <summary>
    /// действия по нажатой кнопке и перетаскивании объекта. (событие)
    /// </summary>
    protected override void DoMouseDrag()
    {
        // Dragging works through the Marker state. ChangeState below moves the marker to the mouse
        // and recomputes iValue on every drag event.
        ChangeState(ObteRia.InterfaceState.Marker);

        // передаём действие
        CallAction("MouseDrag");
    }

    /// <summary>
    /// изменить видимость и интерактивность объекта
    /// </summary>
    /// <param name="toState">состояние интерфейса</param>
    protected override void ChangeState(ObteRia.InterfaceState toState)
    {
        // The base state change runs first. The marker is then placed from the current mouse
        // position.
        base.ChangeState(toState);
        switch (toState)
        {
            // установка положения ползунка из состояния
            case ObteRia.InterfaceState.Marker:
                {
                    GameObject markerGO = GetStateGO(ObteRia.InterfaceState.Marker);
                    GameObject activeGO = GetStateGO(ObteRia.InterfaceState.ActiveVisible);
                    // The value always comes from the mouse position, never from the old iValue.
                    // If the active object has no mesh, it becomes 0.
                    this.iValue = SetSliderPosition(activeGO, markerGO);
                    break;
                }
        }
    }

    /// <summary>
    /// Установить значение (и переместить ползунок)
    /// </summary>
    /// <param name="val">значение (0-1)</param>
    public void Set(float val)
    {
        // The value is stored as given, with no clamping. Only the marker's position is clamped to
        // the track, so Get can return values outside 0..1.
        this.iValue = val;
        GameObject markerGO = GetStateGO(ObteRia.InterfaceState.Marker);
        GameObject activeGO = GetStateGO(ObteRia.InterfaceState.ActiveVisible);
        SetSlider(activeGO, markerGO, this.iValue);
    }

    /// <summary>
    /// Получить значение
    /// </summary>
    /// <returns>значение (0-1)</returns>
    public float Get()
    {
        return this.iValue;
    }

    /// <summary>
    /// Positions the slider.
    /// </summary>
    /// <returns>значение (0-1)</returns>
    /// <param name="activeGO">Animated tumbler.</param>
    /// <param name="markerGO">Marker.</param>
    private static float SetSliderPosition(GameObject activeGO, GameObject markerGO)
    {
        // If there is no MeshFilter or no shared mesh, the marker is not moved and the value is 0.
        MeshFilter mf = activeGO.GetComponent<MeshFilter>();
        if (mf != null)
        {
            Mesh mesh = mf.sharedMesh;
            if (mesh != null)
            {
                // положение мыши
                Vector3 mPos = ObteRia.Scr.cam.ScreenToWorldPoint(Input.mousePosition);
                Vector3 mkPos = markerGO.transform.position;
                // Only x follows the mouse. The marker keeps its own y and z.
                mkPos.x = mPos.x;
                // границы ползунка для активной зоны
                float xMin = mesh.bounds.min.x + activeGO.transform.position.x + SliderInterfaceControl.sliderOffset;
                float xMax = mesh.bounds.max.x + activeGO.transform.position.x - SliderInterfaceControl.sliderOffset;

                // Clamping to the zone keeps the value within 0..1. With the numbers above, mouse
                // x 0 gives (0 + 75) / 150 = 0.5.
                if (mkPos.x < xMin)
                {
                    mkPos.x = xMin;
                }
                if (mkPos.x > xMax)
                {
                    mkPos.x = xMax;
                }
                // вычисляем
                float v = (mkPos.x - xMin) / (mesh.bounds.size.x - (SliderInterfaceControl.sliderOffset * 2));
                // устанавливаем    
                markerGO.transform.position = mkPos;
                // возвращаем 
                return v;                
            }
        }
        // No mesh means the slider reads as 0.
        return 0f;
    }

    /// <summary>
    /// Установка слайдера по координатам
    /// </summary>
    /// <param name="activeGO">Animated tumbler.</param>
    /// <param name="markerGO">Marker.</param>
    public static void SetSlider(GameObject activeGO, GameObject markerGO, float xpos)
    {
        MeshFilter mf = activeGO.GetComponent<MeshFilter>();
        if (mf != null)
        {
            Mesh mesh = mf.sharedMesh;
            if (mesh != null)
            {
                // ширина активной зоны
                float sliderSize = mesh.bounds.size.x - (SliderInterfaceControl.sliderOffset * 2);
                // положение ползунка
                Vector3 mkPos = markerGO.transform.position;
                
                // границы ползунка для активной зоны
                float xMin = mesh.bounds.min.x + activeGO.transform.position.x + SliderInterfaceControl.sliderOffset;
                float xMax = mesh.bounds.max.x + activeGO.transform.position.x - SliderInterfaceControl.sliderOffset;

                // установка
                mkPos.x = (sliderSize * xpos) + xMin;
				
				
                // проверки
                if (mkPos.x < xMin)
                {
                    mkPos.x = xMin;
                }
                if (mkPos.x > xMax)
                {
                    mkPos.x = xMax;
                }

                // установка
                markerGO.transform.position = mkPos;
            }
        }
    }
}
