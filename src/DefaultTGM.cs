public class DefaultTGM : TGMAbstract
{
	public DefaultTGM()
	{
	}
}
