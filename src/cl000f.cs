public class cl000f : Block
{
}
