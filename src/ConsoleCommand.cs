public class ConsoleCommand
{
	public bool IsExecuteOnClient { get; set; }
}
