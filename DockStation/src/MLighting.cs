/*
 * Groups the scene's flashlight components into named lighting groups and runs light programs on
 * them. Programs are components that the CreateProgram_ methods add to this same GameObject and
 * keep in dPrograms under an id the caller chooses. Program_SetToGroup hands a group's element
 * array to one program, stops the group's previous program and can start the new one. A program
 * must be created before any Program_ call names its id, and ReleaseProgram closes and removes it.
 * Groups are filled from the Inspector or from the findElementsByName context menu; Reset only
 * names them.
 */
using UnityEngine;
using System.Collections.Generic;

using DockStation;

/*
    Lighting
    
    -- Use only in one module "Slots".
    For correct work Module not use DDOL.
*/

public class MLighting : Module
{
    #region Variables

    /// <summary>
    /// A set of flashlights addressed by index. elements can hold null gaps where no flashlight
    /// carries that index, and currentProgram is the program Program_SetToGroup last bound to this
    /// group.
    /// </summary>
    [System.Serializable]
    public class LightingGroup
    {
        // при создании этого класса, что бы автоматически привязать 
        // его к группе
        [ContextMenuItem("Find Elements Of Groups", "findElementsByName")]
        public string groupName;

        // размер массива осветительных приборов,
        // которые будут необходимы (может быть больше
        // невидимых элементов)
        public MLighting_Flashlight[] elements;
        public MLighting_Program currentProgram;

        /// <summary>
        /// Both constructors start with an empty, non-null elements array, so findElementsByName
        /// can resize it and programs can iterate it without a null check.
        /// </summary>
        public LightingGroup()
        {
            groupName = null;
            elements = new MLighting_Flashlight[0];
        }
        public LightingGroup(string name)
        {
            groupName = name;
            elements = new MLighting_Flashlight[0];
        }
    }
    /// <summary>
    /// GetLightingGroup searches this array in order, so if two groups share a groupName only the
    /// first is ever used.
    /// </summary>
    [ContextMenuItem("Find Elements Of Groups", "findElementsByName")]
    public LightingGroup[] lightingGroup;
    /// <summary>
    /// Program components by id. An id stays taken until ReleaseProgram removes it, and this
    /// private dictionary is not serialized, so it starts empty on every run.
    /// </summary>
    Dictionary<string, MLighting_Program> dPrograms = new Dictionary<string, MLighting_Program>();

    #endregion
    
    #region MonoBehaviour Functions

    /// <summary>
    /// Editor context menu action that places every MLighting_Flashlight by its name, which must be
    /// a group name, a space, then an integer index: "Red 3" goes to group "Red" at elements[3].
    /// Arrays only grow, so "Red 0" and "Red 4" give an array of length 5 with nulls at 1 to 3. A
    /// name without a space, or with a non-integer second part, throws at nameSplit[1] or at
    /// int.Parse.
    /// </summary>
    void findElementsByName()
    {
        // Diagnostic counts only, not used below: objects tagged with this class name, all
        // flashlights, and image flashlights.
        print(GetType().Name + ": " + GameObject.FindGameObjectsWithTag(GetType().Name).Length);
        print(GetType().Name + ": " + FindObjectsOfType<MLighting_Flashlight>().Length);
        print(GetType().Name + ": " + FindObjectsOfType<MLighting_Flashlight_Image>().Length);

        //заполняем массив именами осветителей
        Dictionary<string, int> Name_LightingGroup = new Dictionary<string, int>();
        var lMFlashlight = FindObjectsOfType<MLighting_Flashlight>();
        foreach (MLighting_Flashlight lFlashlight in lMFlashlight)
        {
            var nameSplit = lFlashlight.name.Split(' ');
            // Name_LightingGroup caches the array index of each group name already resolved, so
            // the search and any new group happen once per name rather than once per flashlight.
            if (!Name_LightingGroup.ContainsKey(nameSplit[0]))
            {
                // индекс нужного элемента группы осветителей
                int indexNeedGroup = -1;
                // ищем в имеющихся индекс элемента с таким именем
                for (int i = 0; i < lightingGroup.Length; i++)
                    if (lightingGroup[i].groupName == nameSplit[0])
                    {
                        indexNeedGroup = i;
                        break;
                    }
                // если не нашли, то создаем новый элемент с индексом
                // указывающим на пустую ячейку
                if (indexNeedGroup == -1)
                {
                    //увеличиваем размерность
                    System.Array.Resize(ref lightingGroup, lightingGroup.Length + 1);
                    indexNeedGroup = lightingGroup.Length - 1;
                    lightingGroup[indexNeedGroup] = new LightingGroup(nameSplit[0]);
                }
                // то добавляем и его имя с ссылкой на нее
                Name_LightingGroup.Add(nameSplit[0], indexNeedGroup);
            }
            // передали значение в переменную, для лучшей читаемости кода
            int indexElem = int.Parse(nameSplit[1]);
            // если размер меньше размера имени осветителя, то увеличидваем
            if (lightingGroup[Name_LightingGroup[nameSplit[0]]].elements.Length < (indexElem + 1))
                System.Array.Resize(ref lightingGroup[Name_LightingGroup[nameSplit[0]]].elements, indexElem + 1);
            // добавляем нужное имя осветителя на место
            lightingGroup[Name_LightingGroup[nameSplit[0]]].elements[indexElem] = lFlashlight;
            Debug.Log(string.Format("Module {0}: Element \"{1}\" attached", GetType().Name, lFlashlight.name));
        }
        Debug.Log(string.Format("Module {0}: Find Elements Of Groups ended!", GetType().Name));
    }

    // Установите значения по умолчанию, которые будут использоваться, если конфигурация не выбрана, или при добавлении компонента
    void Reset()
    {
        // Reset only makes sure a group exists for each distinct first word of the scene's
        // flashlight names. It leaves elements empty, so findElementsByName is still needed to
        // fill them.
        if (lightingGroup == null)
            lightingGroup = new LightingGroup[0];

        var lMFlashlight = FindObjectsOfType<MLighting_Flashlight>();
        foreach (MLighting_Flashlight lFlashlight in lMFlashlight)
        {
            var arrayName = lFlashlight.name.Split(' ');
            bool flag = false;
            foreach (LightingGroup lGroup in lightingGroup)
            {
                if (lGroup.groupName == arrayName[0])
                {
                    flag = true;
                    break;
                }
                
            }
            if (!flag)
            {
                //увеличиваем размерность
                System.Array.Resize(ref lightingGroup, lightingGroup.Length + 1);
                lightingGroup[lightingGroup.Length-1] = new LightingGroup(arrayName[0]);
            }
        }
    }

    #endregion

    #region Class Functions

    /// <summary>
    /// Returns the first group whose groupName matches exactly, or null, which Program_SetToGroup
    /// logs as an error.
    /// </summary>
    LightingGroup GetLightingGroup(string groupName)
    {
        foreach (var elem in lightingGroup)
            if (elem.groupName == groupName)
                return elem;
        return null;
    }

    #endregion
    protected override void Awake()
    {
        base.Awake();
    }
    /// <summary>
    /// The result is the AND of each loading step; only the base step exists here, so it is
    /// whatever base.Initialization returns.
    /// </summary>
    protected override bool Initialization()
    {
        // Подготовка
        bool result = true;

        // Загрузка
        bool localResult = base.Initialization();
        result &= localResult;

        return result;
    }

    // срабатывает при подключении объекта (вход) или при
    // инициализации модуля
    public override void LaunchModule()
    {
    }

    /// <summary>
    /// Adds a T component to this GameObject and registers it under id. A duplicate id logs an
    /// error and returns false without adding anything, so the CreateProgram_ callers skip
    /// configuration and the existing program stays as it was.
    /// </summary>
    bool TryAddProgramComponent<T>(string id) where T : MLighting_Program
    {
        if (dPrograms.ContainsKey(id))
        {
            Debug.LogErrorFormat("Module {0}: Program with id \"{1}\" alredy exist!", GetType().Name, id);
            return false;
        }
        else
        {
            dPrograms.Add(id, gameObject.AddComponent<T>());
            return true;
        }
    }

    /// <summary>
    /// Each CreateProgram_ method stores its timing values in the new component, where that
    /// component's MainLoop reads them later.
    /// </summary>
    public void CreateProgram_Random(string id, MinMax<float> interval, MinMax<float> lightLife)
    {
        if (TryAddProgramComponent<MLighting_PRandom>(id))
            (dPrograms[id] as MLighting_PRandom).CreateProgram(interval, lightLife);
    }
    public void CreateProgram_2Col_ToCycle(string id, float interval, float lightLife)
    {
        if (TryAddProgramComponent<MLighting_P2Col_ToCycle>(id))
            (dPrograms[id] as MLighting_P2Col_ToCycle).CreateProgram(interval, lightLife);
    }
    public void CreateProgram_2Col_DownUp(string id, float interval, float lightLife,
        MLighting_P2Col_DownUp.Direction direction)
    {
        if (TryAddProgramComponent<MLighting_P2Col_DownUp>(id))
            (dPrograms[id] as MLighting_P2Col_DownUp).
                CreateProgram(interval, lightLife, direction);
    }
    public void CreateProgram_Pulse_All(string id, float interval, float lightLife)
    {
        if (TryAddProgramComponent<MLighting_Pulse_All>(id))
            (dPrograms[id] as MLighting_Pulse_All).CreateProgram(interval, lightLife);
    }
    public void CreateProgram_2Col_StepFlash(string id, float interval, float lightLife)
    {
        if (TryAddProgramComponent<MLighting_P2Col_StepFlash>(id))
            (dPrograms[id] as MLighting_P2Col_StepFlash).CreateProgram(interval, lightLife);
    }
    public void CreateProgram_LightOn(string id)
    {
        TryAddProgramComponent<MLighting_PLightOn>(id);
    }

    /// <summary>
    /// Close runs while the component is still attached. Unity defers Destroy to the end of the
    /// frame, but removing the key frees the id for reuse at once.
    /// </summary>
    public void ReleaseProgram(string id)
    {
        if (!dPrograms.ContainsKey(id))
            Debug.LogErrorFormat("Module {0}: Program with id \"{1}\" is not exist!", GetType().Name, id);
        else
        {
            dPrograms[id].Close();
            Destroy(dPrograms[id]);
            dPrograms.Remove(id);
        }
    }

    /// <summary>
    /// Order matters: SetLights first resets the program's previous lights and its speed, then
    /// takes the group's array; only then is the group's old program stopped and replaced.
    /// Rebinding a program to its own group stops it and, with autoPlay, starts its MainLoop again
    /// from the beginning.
    /// </summary>
    public void Program_SetToGroup(string groupName, string programID, bool autoPlay = true)
    {
        if (!dPrograms.ContainsKey(programID))
            Debug.LogErrorFormat("Module {0}: Program with id \"{1}\" is not exist!", GetType().Name, programID);
        else
        {
            var lGroup = GetLightingGroup (groupName);
            if (lGroup != null)
            {
                // берем ссылку на программу
                var cur = dPrograms[programID];
                // устанавливаем в нее осветители
                cur.SetLights(lGroup.elements);
                // если в этой группе была программа, то останавливаем ее
                if (lGroup.currentProgram != null)
                    lGroup.currentProgram.Stop();
                // присваиваем ей текущую программу
                lGroup.currentProgram = cur;
                // если есть флаг, то воспроизводим программу
                if (autoPlay)
                    cur.Play();
            }
            else
                Debug.LogErrorFormat("Module {0}: Lighting Group with name \"{1}\" is not exist!", GetType().Name, groupName);
        }
    }
    /// <summary>
    /// Unlike ReleaseProgram, this does not log an unknown id; the dictionary indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public void Program_Play(string programID)
    {
        dPrograms[programID].Play();
    }
    public void Program_Stop(string programID)
    {
        dPrograms[programID].Stop();
    }
    /// <summary>
    /// Stopping first means Play starts a fresh MainLoop coroutine, so the loop runs from its first
    /// step with its local counters reset.
    /// </summary>
    public void Program_Restart(string programID)
    {
        Program_Stop(programID);
        Program_Play(programID);
    }
}
