/*
 * Places coins for a stretch of the level in one of three layouts chosen by InitArgs. Run passes a
 * straight row to CoinGroup and removes itself at once. Jump and PointList keep the unit alive:
 * each frame they emit the stored points whose y the unit has scrolled past, then remove
 * themselves once every point is placed.
 */
using UnityEngine;

public class UnitCoinGroup : UnitBase
{
	public enum CoinGroupType
	{
		Run,
		Jump,
		PointList,
	}

	/// <summary>
	/// This is the shared screen y at which coins appear. The Run row and each emitted point are
	/// both placed relative to it.
	/// </summary>
	public static float coinY = 220f;
	
	/**
	 * common
	 */
	// the type of this coins
	public CoinGroupType type;
	
	/**
	 * Run
	 */
	// initialization argu
	public float leftPos = 45f;
	public float coinInterval = 10f;
	public int coinCount = 10;
	
	/**
	 * Jump
	 */
	// points
	public Vector3[] points;
	public float startCut = 0.1f;
	public float endCut = 0.1f;
	public string coinArgs;
	
	private int nowIndex;
	private Transform selfTrans;
	
	
	public override void Play()
	{
		base.Play();
		this.selfTrans = this.transform;
		switch (this.type)
		{
		case CoinGroupType.Run:
			CoinGroup.GenerateCoin_Run(this.isLeft, coinY, this.coinCount, 
				this.coinInterval, this.leftPos, this.coinArgs, null);
			// A Run group has done its work once the row is generated, so it removes itself
			// immediately.
			SceneBuild.Instance.DestroyUnit(this.transform);
			break;
		
		case CoinGroupType.Jump:
			// reset now index
			this.nowIndex = 0;
			break;
		
		case CoinGroupType.PointList:
			// reset now index
			this.nowIndex = 0;
			// check points is not null
			if (this.points == null)
			{
				SceneBuild.Instance.DestroyUnit(this.transform);
			}
			break;
		}
	}
	
	void Update()
	{
		// 距离
		float dis = -this.selfTrans.localPosition.y;
		
		// Points must be sorted by ascending y, because the loop stops at the first point not yet
		// reached. Several points can be emitted in one frame.
		while (this.nowIndex < this.points.Length)
		{
			if (this.points[this.nowIndex].y <= dis)
			{
				Vector3 point = this.points[this.nowIndex];
				if (!this.isLeft)
				{
					point.x = -point.x;
				}
				// Shifts the point by how far the unit has already passed it. For example, a point
				// at y 20 reached at dis 23 is placed at 20 - 23 + 220 = 217.
				point.y = point.y - dis + coinY;
				point.z = CoinGroup.gCoinZ;
				CoinGroup.CreateCoin(point, this.coinArgs);
				this.nowIndex++;
			}
			else
			{
				break;
			}
		}
		
		if (this.nowIndex >= this.points.Length)
		{
			SceneBuild.Instance.DestroyUnit(this.transform);
		}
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
		
		// common
		this.type = (CoinGroupType)GameUtils.ParseIntArg(argsList, 0, 0);
		// The side is read from index 1 for every type. The fields after that depend on the type.
		this.isLeft = GameUtils.ParseLeftRightArg(argsList, 1, null);
		
		switch (this.type)
		{
		case CoinGroupType.Run:
			// init argus
			this.coinCount = GameUtils.ParseIntArg(argsList, 2, 9);
			this.coinInterval = GameUtils.ParseFloatArg(argsList, 3, 11f);
			this.leftPos = GameUtils.ParseFloatArg(argsList, 4, this.leftPos);
			// coin effect
			this.coinArgs = GameUtils.ParseStringArg(argsList, 5, string.Empty);
			break;
		
		case CoinGroupType.Jump:
			// Jump always uses the point set named "jump". Its only argument, at index 2, gives
			// the coin options.
			string measureType = "jump";
			this.points = CoinGroup.GetPoints(measureType);
			// coin effect
			this.coinArgs = GameUtils.ParseStringArg(argsList, 2, string.Empty);
			break;
		
		case CoinGroupType.PointList:
			this.points = null;
			// point list
			string pointMeasureList = string.Empty;
			pointMeasureList = GameUtils.ParseStringArg(argsList, 2, pointMeasureList);
			if (string.IsNullOrEmpty(pointMeasureList))
			{
				break;
			}
			// points
			string[] pointMeasures = pointMeasureList.Split('|');
			if (pointMeasures.Length <= 0)
			{
				break;
			}
			string pointMeasure = string.Empty;
			if (pointMeasures.Length == 1)
			{
				pointMeasure = pointMeasures[0];
			}
			else
			{
				pointMeasure = pointMeasures[Random.Range(0, pointMeasures.Length)];
			}
			this.points = CoinGroup.GetPoints(pointMeasure);
			// coin effect
			this.coinArgs = GameUtils.ParseStringArg(argsList, 3, string.Empty);
			break;
		}
	}
}
