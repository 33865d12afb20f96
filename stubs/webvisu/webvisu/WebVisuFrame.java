// Stand-in for the device maker's Java web-visualisation client: reads webclient_conf.ini from the
// working folder and shows a window at the position and size it names, with the device's URL.
package webvisu;

import java.io.Reader;
import java.nio.file.Files;
import java.nio.file.Paths;
import java.util.Properties;
import javax.swing.JFrame;
import javax.swing.JLabel;
import javax.swing.SwingConstants;
import javax.swing.SwingUtilities;

public class WebVisuFrame {
    public static void main(String[] args) throws Exception {
        Properties conf = new Properties();
        try (Reader reader = Files.newBufferedReader(Paths.get("webclient_conf.ini"))) {
            conf.load(reader);
        }
        // SIZE=x,y,width,height
        String[] size = conf.getProperty("SIZE").split(",");
        SwingUtilities.invokeLater(() -> {
            JFrame frame = new JFrame("WebVisu " + conf.getProperty("STARTVISU", ""));
            frame.add(new JLabel(conf.getProperty("URL"), SwingConstants.CENTER));
            frame.setBounds(Integer.parseInt(size[0].trim()), Integer.parseInt(size[1].trim()),
                    Integer.parseInt(size[2].trim()), Integer.parseInt(size[3].trim()));
            frame.setDefaultCloseOperation(JFrame.EXIT_ON_CLOSE);
            frame.setVisible(true);
        });
    }
}
