public class cl0036 : Block
{
}
