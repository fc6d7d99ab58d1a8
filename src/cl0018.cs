public class cl0018 : Block
{
}
