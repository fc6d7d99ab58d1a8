public class cl0032 : Block
{
}
