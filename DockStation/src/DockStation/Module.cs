/*
 * Base class for Dock modules. Awake names the module after its runtime type, creates its
 * dependency lists and registers it with the Dock; subclasses add required and optional types in
 * their own Awake after calling the base. The Dock later calls InitializeModule, which runs
 * Initialization to turn those types into registered instances and records success in
 * bInitialized, and then calls LaunchModule. requiredModule and optionalModule search only the
 * resolved instances, so they find nothing before Initialization.
 */
using System.Collections.Generic;
using UnityEngine;

/*  Инструкция
 *  1. Объявить класс модуля с наследием от Module
 *  2. Реализовать метод Awake - накинуть на него ключевое слово override
 *  3. Метод Awake должен вызывать base.Awake()
 *  4. В результате работы Awake модули регистрируются в док-станции.
 *  
 *  Дополнительно: можно реализовывать Initialization.
 *  Что бы модули вели себя корректно - необходимо в Awake заранее указать модуль, без которого наш модуль бесполезен:
 *  добавить в lstRequiredModuls нужный тип.
 *  
 *  Если нет уверенности- оставим пустым
 * 
 *  Необходимо вызвать base.Initialization() в начале метода.
 */

namespace DockStation
{
	/// <summary>
	/// Базовый модуль док-станции
	/// </summary>
	public class Module : MonoBehaviour
	{
		private string name_;
		protected List<System.Type> lstRequiredModuls;
		/// <summary>
		/// Filled by Initialization only with the required types that were found.
		/// </summary>
		List<Module> lstRequiredModulsInsts;
		protected List<System.Type> lstOptionalModuls;
		List<Module> lstOptionalModulsInsts;
		protected bool bInitialized = false;
		/// <summary>
		/// Получить имя класса
		/// </summary>
		public string Name
		{
			get { return name_; }
		}
		/// <summary>
		/// Получить подключенные модуль типа Т
		/// </summary>
		/// <typeparam name="T">type of module</typeparam>
		/// <returns></returns>
		protected T connectedModule<T>()
		{
			// Searches the whole Dock, unlike requiredModule, so it also finds modules that were
			// not declared as dependencies.
			return Dock.GetModule<T>();
		}
		/// <summary>
		/// Получить модуль из зоны ответственности
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		protected T requiredModule<T>()
		{
			T module = default(T);
			foreach (var item in lstRequiredModulsInsts)
			{
				if (item.GetType() == typeof(T))
				{
					module = (T)(object)item;
					break;
				}
			}
			return module;
		}

		/// <summary>
		/// Returns true with the instance when a declared optional module of exactly type T was
		/// found, otherwise false with the default value.
		/// </summary>
		protected bool optionalModule<T>(out T module)
		{
			bool isModule = false;
			module = default(T);
			foreach (var item in lstOptionalModulsInsts)
			{
				if (item.GetType() == typeof(T))
				{
					module = (T)(object)item;
					isModule = true;
					break;
				}
			}
			return isModule;
		}
		/// <summary>
		/// Первичная инициализация модуля и его подключение в общем списке. Индивидуальная проверка наличия требующих модулей.
		/// </summary>
		protected virtual void Awake()
		{
			name_ = GetType().Name;
			lstRequiredModuls = new List<System.Type>();
			lstRequiredModulsInsts = new List<Module>();
			lstOptionalModuls = new List<System.Type>();
			lstOptionalModulsInsts = new List<Module>();

			// Registration needs the Dock's static instance, so the Dock's Awake must already have
			// run.
			Dock.RegistrateModule(this);
		}
		/// <summary>
		/// Инициализация модуля
		/// </summary>
		public void InitializeModule()
		{
			bool res = false;
			// An exception from a subclass's Initialization is logged and counted as failure, so
			// the Dock's loop still reaches the other modules.
			try
			{
				res = Initialization();
			}
			catch (System.Exception e)
			{
				Debug.LogError(e.Message + "\n" + e.TargetSite + "\n");
			}
			bInitialized = res;

			if (res)
			{
				Debug.Log("Module " + Name + ": Initialization Completed!", gameObject);
			}
			else
			{
				Debug.LogError("Module " + Name + ": Initialization Failed.", gameObject);
			}
		}
		/// <summary>
		/// Запуск модуля после его инициализации
		/// </summary>
		public virtual void LaunchModule()
		{
		}
		/// <summary>
		/// Для модулей, требующих стартовой инициализации
		/// </summary>
		protected virtual bool Initialization()
		{
			bool init = true;
			// Every required type is checked even after one is missing, so all missing modules are
			// logged in one pass, and any miss makes the result false.
			foreach (var item in lstRequiredModuls)
			{
				bool tmpCheck = Dock.CheckModuleOnBoard(item);
				if (!tmpCheck)
				{
					Debug.LogWarning(string.Format("Module {0}: Required module \"{1}\" is missing in DockStation.", Name, item.Name));
				}
				else
				{
					lstRequiredModulsInsts.Add((Module)Dock.GetModule(item));
				}
				init &= tmpCheck;
			}
			// Optional modules never affect the result.
			foreach (System.Type item in lstOptionalModuls)
			{
				if(Dock.CheckModuleOnBoard(item))
					lstOptionalModulsInsts.Add((Module)Dock.GetModule(item));
			}
			return init;
		}

	}

}
