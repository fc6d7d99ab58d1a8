public class cl0039 : Block
{
}
