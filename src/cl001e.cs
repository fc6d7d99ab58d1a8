public class cl001e : Block
{
}
