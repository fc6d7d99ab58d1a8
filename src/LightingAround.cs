using System;

public class LightingAround
{
	public Lighting this[LightingAround.Pos _pos]
	{
		get
		{
			throw new NotImplementedException("issue 3");
		}
		set
		{
			throw new NotImplementedException("issue 3");
		}
	}

	public enum Pos
	{
		Middle,
	}
}
