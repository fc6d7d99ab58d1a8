public class cl003c : Block
{
}
