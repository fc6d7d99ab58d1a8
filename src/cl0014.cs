public class cl0014 : Block
{
}
