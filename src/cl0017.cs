public class cl0017 : Block
{
}
