public class cl001d : Block
{
}
