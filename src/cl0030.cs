public class cl0030 : Block
{
}
