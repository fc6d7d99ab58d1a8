public class cl0035 : Block
{
}
