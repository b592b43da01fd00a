/*
 * Implements an interface element that keeps a table of named inputs and, each time one is set,
 * runs a logic method picked by name from its configuration. ParseConfig reads the logic name, the
 * input table from the "In" string, an output count and a save flag. Set stores a value for a
 * known input and calls Check, which finds the public method named by _logic on TriggerControl
 * through reflection and invokes it. The logic methods And, SumInt and Switch emit their result
 * through CallActionFor only while the element is enabled and interactive. When saving is on, they
 * write state back into the configuration and call SaveConfig.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using ObteRia;
//
//          triggerIn1 ->|------------|
//          triggerIn2 ->|   Trigger  |-> triggerOut
//          triggerIn3 ->|------------|
//

/// <summary>
/// Реализация интерфейсного элемента триггера.
/// </summary>
public class TriggerControl : MasterInterfaceControl
{
    /// <summary>
    /// Входы триггера
    /// </summary>
    private Hashtable _inHash;

    /// <summary>
    /// Сохранять состояние входов
    /// </summary>
    private bool _save;

    /// <summary>
    /// размер выходных сообщений
    /// </summary>
    private int _outCount;

    /// <summary>
    /// Логика триггера
    /// </summary>
    private string _logic;

    /// <summary>
    /// конструктор.
    /// </summary>
    public TriggerControl()
    {

    }

    /// <summary>
    /// В процессе инициатизации обработать конфигурацию
    /// </summary>
    protected override void ParseConfig()
    {
        base.ParseConfig();

        // логика триггера
        _logic = iConfig.Get<string>("Logic");
        // A missing logic name only warns; Check then does nothing for this trigger.
        if (String.IsNullOrEmpty(_logic))
        {
            if (ObteRia.Stat.isDebug)
            {
                Debug.LogWarning("Trigger " + iName + " error: not defined logic");
            }
        }

        // входы триггера
        string cfgStr = iConfig.Get<string>("In");
        // The keys of this table are the only input names Set accepts. And and SumInt write the
        // same "In" key back when saving, so their saved input values are read here on the next
        // parse.
        _inHash = cfgStr.ParseTween();

        // размер выводимого сообщения (выводим счётчик триггера / кол-во вводов)
        _outCount = 0;
        if (iConfig.Contains("OutCount"))
        {
            // The value is unboxed straight to int, so the configuration must hold an int here.
            // Switch uses it as the wrap size of its counter.
            _outCount = (int)iConfig["OutCount"];
        }

        // сохранение состояния
        _save = false;
        if (iConfig.Contains("Save"))
        {
            _save = (bool)iConfig["Save"];
        }
        else
        {
            // Without a Save entry, the default false is written into the configuration.
            iConfig.Add("Save", _save);
        }
    }

    /// <summary>
    /// установка параметра входа триггера
    /// </summary>
    /// <param name="inName">Имя входа Параметра с именем.</param>
    /// <param name="val">Значение.</param>
    public void Set(string inName, object val)
    {
        // Unknown names are dropped, so Set never adds new inputs to the table.
        if (!_inHash.Contains(inName))
        {
            if (ObteRia.Stat.isDebug)
            {
                Debug.LogWarning("Trigger " + iName + " error: not defined input " + inName);
            }
            return;
        }

        // добавляем состояние
        _inHash[inName] = val;

        // проверяем условие и выполняем логику триггера
        Check();
    }

    /// <summary>
    /// проверяем условие и выполняем логику триггера
    /// </summary>
    public void Check()
    {
        if (!String.IsNullOrEmpty(_logic))
        {
            Type t = typeof(TriggerControl);
            // GetMethod with only a name finds public methods and matches case-sensitively, so the
            // logic name must exactly match a public method such as And, SumInt or Switch.
            MethodInfo metInfo = t.GetMethod(_logic);
            if (metInfo != null)
            {
                try
                {
                    // The method is called with no arguments. Any exception is caught and logged
                    // only in debug mode, so the trigger fails silently otherwise.
                    metInfo.Invoke(this, null);
                }
                catch (Exception ex)
                {
                    if (ObteRia.Stat.isDebug)
                    {
                        Debug.LogError("Not invoked trigger logic: " + _logic + ", CTRL: " + iName + ", WND: " + GetWindowControl().iName + ", ERR: " + ex.Message);
                    }
                }
            }
            else
            {
                if (ObteRia.Stat.isDebug)
                {
                    Debug.LogWarning("Trigger " + iName + " error: not found logic [" + _logic + "]");
                }
            }
        }
    }

    // ----------------------- BEGIN logic ---------------------------------

    /// <summary>
    /// Логика триггера. If all is set, return true, else return false.
    /// </summary>
    public void And()
    {
        if ((_inHash != null) && (_inHash.Count > 0))
        {
            if ((interfaceEnabled) && (interfaceInteractive))
            {
                bool res = false;
                bool first = true;
                // Each value is unboxed as bool, so every input must hold a bool. The first value
                // seeds res, so a single input yields its own value. Example: {a: true, b: false}
                // gives false and fires "False".
                foreach (bool val in _inHash.Values)
                {
                    if (first)
                    {
                        res = val;
                        first = false;
                        continue;
                    }
                    res = res && val;
                }
                if (res)
                {
                    CallActionFor(iName, "True");
                }
                else
                {
                    CallActionFor(iName, "False");
                }
            }

            // сохранение состояния
            if (_save)
            {
                // Saving runs even when the element is disabled or not interactive, storing the
                // current inputs under "In".
                string tweenSav = _inHash.ToTweenString();
                iConfig.AddEx<string>("In", tweenSav);
                SaveConfig();
            }
        }
    }

    /// <summary>
    /// Логика нескольких входов. Вторые входы не сбрасываются до повторной установки. 
    /// </summary>
    public void SumInt()
    {
        if ((_inHash != null) && (_inHash.Count > 0))
        {
            if ((interfaceEnabled) && (interfaceInteractive))
            {
                // собираем итог
                int sum = 0;
                bool first = true;
                string typ;
                int i;
                object item;
                foreach (string key in _inHash.Keys)
                {
                    // парсим значение 
                    item = _inHash[key];
                    // The branch is chosen by the runtime type name. Strings go through ParseInt,
                    // floats are truncated toward zero (2.7 becomes 2), ints are used as is, and
                    // any other type counts as 0. Example: {"3", 2.7f, 4} sums to 9.
                    typ = item.GetType().ToString();
                    switch (typ)
                    {
                        case "System.String":
                            i = ((string)item).ParseInt();
                            break;
                        case "System.Single":
                            i = (int)(float)item;
                            break;
                        case "System.Int32":
                            i = (int)item;
                            break;
                        default:
                            Debug.LogWarning("SumInt. Not supported value type [" + typ + "] for input " + key);
                            i = 0;
                            break;
                    }

                    // находим результат
                    if (first)
                    {
                        sum = i;
                        first = false;
                        continue;
                    }
                    sum += i;
                }
                // итог
                string str = sum.ToIntString();
                // выводим 
                CallActionFor(iName, str);
            }

            // сохранение состояния
            if (_save)
            {
                string tweenSav = _inHash.ToTweenString();
                iConfig.AddEx<string>("In", tweenSav);
                SaveConfig();
            }
        }
    }

    /// <summary>
    /// Логика одинаковых входов. Вторые входы сбрасываются. 
    /// </summary>
    public void Switch()
    {
        if ((_inHash != null) && (_inHash.Count > 0))
        {
            // The running counter lives in a "Saved" table inside the configuration, created on
            // the first enabled run.
            Hashtable iSave = iConfig["Saved"] as Hashtable;
            int res = 0;

            if ((interfaceEnabled) && (interfaceInteractive))
            {
                // сохранение состояния
                if (iSave == null)
                {
                    iSave = new Hashtable();
                    iConfig.AddEx<Hashtable>("Saved", iSave);
                }
                if (_save)
                {
                    if (iSave.Contains("Count"))
                    {
                        // The previous count is carried over only with saving on; otherwise res
                        // starts from 0 on every call.
                        res = (int)iSave["Count"];
                    }
                }

                // проверяем входные условия
                int reslt = 0;
                int val;
                // находим результат
                foreach (string value in _inHash.Values)
                {
                    val = value.ParseInt();
                    reslt = reslt + val;
                }

                // добавляем
                res = res + reslt;

                // при первом запуске      
                if (res == 0)
                {
                    // A total of 0 becomes 1, so the first position is 1, not 0.
                    res = 1;
                }
                // если больше выхода - вычитаем
                if (res > _outCount)
                {
                    // The wrap is a single subtraction or addition of _outCount. Example with
                    // _outCount 4: saved 4 plus input 1 gives 5, which becomes 1. Saved 1 plus
                    // input -2 gives -1, which becomes 3.
                    res = res - _outCount;
                }
                else if (res < 1)
                {
                    res = _outCount + res;
                }
                // итог
                string str = res.ToIntString();
                // выводим
                CallActionFor(iName, str);
            }
            // сохранение состояния (счётчик меняется только у включённого триггера)
            if (_save && (interfaceEnabled) && (interfaceInteractive))
            {
                // iSave is not null here, because the enabled branch above creates it when it is
                // missing.
                iSave.AddEx<int>("Count", res);
                SaveConfig();
            }
        }
    }

    // ----------------------- END logic ---------------------------------
}
