/*
 * Keeps the single hub that every module registers with and drives the module life cycle. Modules
 * add themselves in their own Awake. The Dock's Start then initializes every module and launches
 * them only after all have finished. Lookups by type go through a static instance, so the Dock's
 * Awake must run before any module's Awake. The file also holds small helpers: a serializable min
 * and max pair, random ranges over it and a minutes-and-seconds formatter.
 * Modules that register after that Start, such as a newly loaded scene's, are initialized and
 * launched together on the next frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DockStation
{

	/// <summary>
	/// базовый класс док-станции
	/// </summary>
	public class Dock : MonoBehaviour
	{
		/// <summary>
		/// Инициализация
		/// </summary>
		private static Dock inst;
		/// <summary>
		/// Общий лист со списком всех модулей на борту
		/// </summary>
		List<Module> lstModules;
		/// <summary>
		/// Модули, зарегистрированные после запуска (например, из новой сцены); запускаются в следующем кадре
		/// </summary>
		List<Module> lstLateModules = new List<Module>();
		bool bLaunched = false;
		/// <summary>
		/// регистрация модуля
		/// </summary>
		/// <param name="module"></param>
		public static void RegistrateModule(Module module)
		{
			// Modules destroyed with an earlier scene are dropped, so lookups find the new ones.
			inst.lstModules.RemoveAll(item => item == null);
			// Rejects the same instance twice, but a second instance of an already registered type
			// is accepted.
			if(inst.lstModules.Contains(module))
			{
				Debug.LogError("Module " + module.Name + " is alredy registered!");
				return;
			}
			inst.lstModules.Add(module);
			if (inst.bLaunched)
				inst.lstLateModules.Add(module);
		}
		/// <summary>
		/// Проверка есть ли модуль на борту
		/// </summary>
		/// <param name="moduleType">involved type</param>
		/// <returns></returns>
		public static bool CheckModuleOnBoard(System.Type moduleType)
		{
			foreach (var item in inst.lstModules)
			{
				// Compares exact types, so a subclass does not count as its base module.
				if (item.GetType() == moduleType)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Стартовая инициализация общих параметров
		/// </summary>
		void Awake()
		{
			// A second Dock, for example one in a newly loaded scene, destroys its own object and
			// leaves the surviving first Dock in place.
			if (inst != null && inst != this)
			{
				Destroy(gameObject);
				return;
			}
			inst = this;
			DontDestroyOnLoad(gameObject);
			InitializeDock();
		}
		/// <summary>
		/// Запуск модулей после их стартовой инициализации
		/// </summary>
		private void Start()
		{
			// All modules finish Initialization before any LaunchModule runs, so launch code can
			// rely on other modules being set up.
			InitializeModules();
			LaunchModules();
			bLaunched = true;
		}
		/// <summary>
		/// Запуск модулей, зарегистрированных после Start, когда их Awake уже прошли
		/// </summary>
		private void Update()
		{
			if (lstLateModules.Count == 0) return;
			List<Module> lstNew = lstLateModules.FindAll(item => item != null);
			lstLateModules.Clear();
			foreach (var item in lstNew)
				item.InitializeModule();
			foreach (var item in lstNew)
				item.LaunchModule();
		}

		#region Availabled after Awake

		/// <summary>
		/// Инициализация док-станции
		/// </summary>
		void InitializeDock()
		{
			lstModules = new List<Module>();
			Debug.Log("DockStation: Initialization Completed!\nПриятного использования док-станции!", gameObject);
			Debug.LogWarning("DockStation: Важно! Сейчас подразумевается, что модули подключаются в единственном экземпляре. Иначе непредсказуемо!");
		}

		/// <summary>
		/// Инициализация общих параметров модулей, связь с корабельным каталогом, подключение под нужны, задание нужных настроек.
		/// </summary>
		void InitializeModules()
		{
			Debug.Log("DockStation: Start modules initialization.\n====================================================================== ", gameObject);
			foreach (var item in lstModules)
			{
				item.InitializeModule();
			}
			Debug.Log("DockStation: Modules initialazed.\n=============================================================================== ", gameObject);
		}
		/// <summary>
		/// Запуск модулей после их инициализации
		/// </summary>
		void LaunchModules()
		{
			Debug.Log("DockStation: Launch modules.\n================================================================================ ", gameObject);
			foreach (var item in lstModules)
			{
				item.LaunchModule();
			}
			Debug.Log("DockStation: Modules launched.\n=============================================================================== ", gameObject);
		}
		#endregion

		#region Get Module Method
		/// <summary>
		/// Получить модуль по типу
		/// </summary>
		/// <typeparam name="T">Type of module</typeparam>
		/// <returns></returns>
		public static T GetModule<T>()
		{
			// Gives the first registered module of exactly type T, or the default of T (null for
			// classes) when there is none.
			T result = default(T);
			foreach (var item in inst.lstModules)
			{
				if (item.GetType() == typeof(T))
				{
					// The cast goes through object because T has no constraint tying it to Module.
					result = (T)(object)item;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Получить объект по типу
		/// </summary>
		/// <param name="moduleType">Involved type</param>
		/// <returns></returns>
		public static object GetModule(System.Type moduleType)
		{
			object result = null;
			foreach (var item in inst.lstModules)
			{
				if (item.GetType() == moduleType)
				{
					result = item;
					break;
				}
			}
			return result;
		}
		#endregion
	}

	/// <summary>
	/// структура для минимального и максимального значения
	/// </summary>
	/// <typeparam name="T"></typeparam>
	[System.Serializable]
	public class MinMax<T>
	{
		public T min;
		public T max;
		public MinMax(T min, T max)
		{
			this.min = min;
			this.max = max;
		}
		public override string ToString()
		{
			return "min: " + min + ", max: " + max;
		}
	}

	public static class RandomEx
	{
		public static float Range(MinMax<float> minMax)
		{
			// Unity's float Range can return max itself.
			return Random.Range(minMax.min, minMax.max);
		}
		public static int Range(MinMax<int> minMax)
		{
			// Unity's int Range excludes max, so a MinMax of 1 and 6 yields values from 1 to 5.
			return Random.Range(minMax.min, minMax.max);
		}
	}

	public static class GeneralEx
	{

		public static string ToTimeFormat(this float time)
		{
			// Example: 125.7 gives 2 minutes and 5 seconds, formatted as "02 : 05"; fractions of a
			// second are dropped.
			int minRaw = (int)(time / 60f);
			int secRaw = (int)(time % 60f);
			return ((minRaw < 10) ? "0" : string.Empty) + minRaw + " : " + ((secRaw < 10) ? "0" : string.Empty) + secRaw;
		}
	}
}
