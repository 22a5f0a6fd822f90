/*
 * A clothes unit that, on Play, may spawn a sub-unit of type additionUnit next to itself and pass
 * it its own side and clipK value. Whether the sub-unit appears is decided once, in InitArgs, by a
 * random roll against a probability, so InitArgs must run before Play.
 */
using UnityEngine;

public class UnitClothes : UnitBase
{
	public float additionYOffset;
	public string additionUnit = "UnitSquirrel";
	public bool showSubUnit;
	public string subUnitArgs = string.Empty;
	
	public override void Play()
	{
		if (!this.showSubUnit)
		{
			return;
		}
		
		// create unit
		UnitSquirrel unitNew = SceneBuild.CreateUnit(this.additionUnit, null) as UnitSquirrel;
		if (unitNew)
		{
			Transform trans = unitNew.transform;
			trans.parent = this.transform.parent;
			trans.localPosition = Vector3.zero;
			unitNew.InitArgs(this.subUnitArgs);
			// set unit position
			trans.localPosition += this.transform.localPosition;
			Vector3 localOffset = Vector3.zero;
			localOffset.y = this.additionYOffset;
			trans.localPosition += localOffset;
			// flip unit
			if (!this.isLeft)
			{
				// This toggles whatever side the sub-unit already has, so a right-facing clothes
				// unit mirrors the sub-unit relative to how it would otherwise face.
				unitNew.isLeft = !unitNew.isLeft;
			}
			// set k
			unitNew.SetK(this.clipK);
			// sub unit play
			unitNew.Play();
		}
		// base play
		base.Play();
	}
	
	public override void InitArgs(string args)
	{
		if (args == null)
		{
			return;
		}
		
		string[] argsList = args.Split('#');
		if (argsList == null)
		{
			return;
		}
		
		this.isLeft = true;
		if (argsList.Length > 0)
		{
			float showPCT = float.Parse(argsList[0]);
			// The first field is a chance from 0 to 1. For example, with "0.3" the roll is below
			// 0.3 about 30% of the time. float.Parse throws on non-numeric text.
			this.showSubUnit = Random.Range(0f, 1f) < showPCT;
		}
		this.subUnitArgs = string.Empty;
		if (argsList.Length > 1)
		{
			this.subUnitArgs = argsList[1];
		}
	}
}
