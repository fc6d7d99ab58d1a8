public class cl0037 : Block
{
}
