public class cl0033 : Block
{
}
