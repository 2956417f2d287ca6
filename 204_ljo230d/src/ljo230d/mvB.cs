using IL4374;
namespace ljo230d {internal interface mvB : mvQ, mvD, mvo{mvv IR();}}
