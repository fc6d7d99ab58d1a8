using System.Collections.Generic;

/// <summary>
/// The named values a block definition gives its block.
/// </summary>
public class BlockProperties
{
	public Dictionary<string, string> Values = new Dictionary<string, string>();
}
