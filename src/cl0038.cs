public class cl0038 : Block
{
}
