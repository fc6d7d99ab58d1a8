public class PoiMapBlock
{
	public BlockValue blockValue;
}
