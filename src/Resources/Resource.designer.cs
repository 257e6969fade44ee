namespace MidaBex.Android
{
    public class Resource
    {
        public class Drawable { public const int tpix = 0x7f020000; }
        public class Layout { public const int Main = 0x7f030000; }
        public class Style { public const int Theme_No_Connection = 0x7f040000; }

        public class Id
        {
            public const int no_connection_layout = 0x7f050000;
            public const int no_connection_tryagain_btn = 0x7f050001;
            public const int web_container_layout = 0x7f050002;
            public const int Web_View = 0x7f050003;
        }
    }
}
