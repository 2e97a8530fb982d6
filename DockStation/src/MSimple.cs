/*
 * Minimal module that registers with the Dock, needs no other modules and does nothing when
 * launched.
 */
using UnityEngine;

public class MSimple : DockStation.Module
{
	protected override void Awake()
	{
		base.Awake();
	}
	protected override bool Initialization()
	{
		bool res = true;

		bool init = base.Initialization();
		init &= res;
		return init;
	}
	
	/// <summary>
	/// Запуск модуля после его инициализации
	/// </summary>
	public override void LaunchModule()
	{
		
	}

}
