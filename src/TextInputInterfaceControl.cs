using System;
using UnityEngine;
/// <summary>
/// Реализация интерфейсного элемента ввода текста.
/// </summary>
public class TextInputInterfaceControl : MasterInterfaceControl
{
    /// <summary>
    /// Текущий вводимый текст
    /// </summary>
    public string inputText = string.Empty;

    /// <summary>
    /// Максимально допустимый размер текста
    /// </summary>
    public int maxTextLenght = 256;

    /// <summary>
    /// Время смены курсора
    /// </summary>
    private const float cursorBlinkTime = 0.3f;

    /// <summary>
    /// Время последней смены курсора 
    /// </summary>
    private float _changeTime;

    /// <summary>
    /// Отображаемый курсор
    /// </summary>
    private string _textCursor = "|";

    /// <summary>
    /// удалить старый текст при первом нажатии
    /// </summary>
    public bool resetIfPress = false;

    /// <summary>
    /// В процессе инициатизации обработать конфигурацию
    /// </summary>
    protected override void DoInit()
    {
        base.DoInit();
        // A config "MaxTextLenght" entry overrides the 256 default. It must hold a boxed int for
        // this cast to work.
        if (this.iConfig.Contains("MaxTextLenght"))
        {
            this.maxTextLenght = (int)this.iConfig["MaxTextLenght"];
        }
    }

    /// <summary>
    /// Метод, возвращающий желаемый класс компонента логики элемента интерфейса
    /// </summary>
    /// <param name="receiver">Объект, для которого надо создавать компонент</param>
    /// <returns>Компонент.</returns>
    protected override ObteRia.BaseInteractiveControl AddInteractiveControl(GameObject receiver)
    {
        KeyboardInteractiveControl result = receiver.GetComponent<KeyboardInteractiveControl>();
        if (result == null)
        {
            result = receiver.AddComponent<KeyboardInteractiveControl>();
        }
        return result;
    }

    /// <summary>
    /// В процессе работы (перед отображением кадра)
    /// </summary>
    private void Update()
    {
        if (this.iAlive)
        {
            // мигаем курсором
            float timeNow = Time.time;
            // At the start _changeTime is 0, so the cursor toggles on the first live frame and
            // then every 0.3 s of game time.
            if (timeNow >= _changeTime)
            {
                _changeTime = timeNow + TextInputInterfaceControl.cursorBlinkTime;
                CursorBlink();
            }
        }
    }

    /// <summary>
    /// переключение курсора
    /// </summary>
    public void CursorBlink()
    {
        // The cursor alternates between "|" and a space. The space keeps the text width the same
        // in both phases.
        if (_textCursor == " ") { _textCursor = "|"; }
        else { _textCursor = " "; }
        UpdateText();
    }

    /// <summary>
    /// Обновить отображаемый в интерфейсе текст
    /// </summary>
    public void UpdateText()
    {
        // The cursor exists only in the displayed text. inputText never contains it.
        gameObject.SpriteTextSet(inputText + _textCursor);
    }

    /// <summary>
    /// Обрабатываем нажатия с клавиатуры
    /// </summary>
    protected override void DoKeyboardInput()
    {
        // With resetIfPress set, the first keyboard input clears the old text once and then the
        // flag turns off.
        if (resetIfPress)
        {
            resetIfPress = false;
            inputText = string.Empty;
        }

        char utf;
        string str = Input.inputString;
        for (int i = 0; i < str.Length; i++)
        {
            utf = str[i];
            // Backspace on empty text falls through to the checks below. It is neither Enter nor a
            // letter or digit, so it is ignored.
            if (utf == "\b"[0])
            {
                if (inputText.Length != 0)
                {
                    inputText = inputText.Substring(0, inputText.Length - 1);
                    UpdateText();
                    // передаём действие
                    CallAction("KeyboardInput");
                    continue;
                }
            }
            // Enter (either \n or \r) fires KeyboardEnter and is never added to the text.
            if ((utf == "\n"[0]) || (utf == "\r"[0]))
            {
                // Enter - нажатие Enter
                CallAction("KeyboardEnter");
                continue;
            }
            // Only letters and digits are accepted, and only while the text is under the limit.
            // Spaces and punctuation are dropped without notice.
            if (inputText.Length < maxTextLenght)
            {
                if (Char.IsLetter(utf) || Char.IsDigit(utf))
                {
                    inputText = inputText + utf;
                    UpdateText();
                    // передаём действие
                    CallAction("KeyboardInput");
                    continue;
                }
            }
        }
    }
}
