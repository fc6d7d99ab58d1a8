public class cl0016 : Block
{
}
