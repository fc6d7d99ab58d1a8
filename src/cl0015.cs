public class cl0015 : Block
{
}
