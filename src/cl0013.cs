public class cl0013 : Block
{
}
