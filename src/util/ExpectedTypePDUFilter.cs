using System;
using dorsalin.log;

namespace dorsalin.util  {
/**
 * ExpectedTypePDUFilter is a concrete PDUFilter class that is used to check
 * the type of MessagePDUs that it consumes.
 * ExpectedTypePDUFilter accepts a class or list of classes in its ctor and
 * filters MessagePDU by those classes
 */
public class ExpectedTypePDUFilter : LogCapability, PDUFilter {
        private String[] m_type;

        public ExpectedTypePDUFilter(String type) {
            m_type = new String[]{ type.Replace('$', '.') };
        }

        public ExpectedTypePDUFilter(String[] type) {
            m_type = new String[type.Length];
            for (int i=0; i<type.Length; ++i) m_type[i] = type[i].Replace('$', '.');
        }

        public ExpectedTypePDUFilter(System.Type type) {
            m_type = new String[]{ type.FullName.Replace('$', '.') };
        }

        public ExpectedTypePDUFilter(System.Type[] type) {
            m_type = new String[type.Length];
            for (int i=0; i<type.Length; ++i) m_type[i] = type[i].FullName.Replace('$', '.');
        }

        public bool accept(PDU pdu) {
            String typeName = pdu.GetType().FullName.Replace('$', '.');
            for (int i=0; i<m_type.Length; ++i) {
                // Matches the exact type only; subclasses are rejected.
                if (m_type[i].Equals(typeName)) return true;
            }
            return false;
        }
        
        public String[] getExpectedTypes() { return m_type; }
}

}
