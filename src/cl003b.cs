public class cl003b : Block
{
}
