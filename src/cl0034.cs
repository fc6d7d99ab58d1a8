public class cl0034 : Block
{
}
