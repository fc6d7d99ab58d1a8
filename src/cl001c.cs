public class cl001c : Block
{
}
