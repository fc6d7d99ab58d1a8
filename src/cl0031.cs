public class cl0031 : Block
{
}
