-- Tables of the `mmi` database as the SQL in MMI_SQL_Util, DB2XML and DB2StructUtil uses them (MySQL/MariaDB).
-- Loaded by .ci/start-mariadb.sh into the database and user that MySQLUtil's connection string names.

CREATE TABLE IF NOT EXISTS c_project (
  project_id INT NOT NULL PRIMARY KEY,
  project_name VARCHAR(100),
  image_version_prj VARCHAR(20),
  is_visible CHAR(1) DEFAULT 'Y'
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS c_part_no (
  part_id INT NOT NULL PRIMARY KEY,
  project_id INT,
  pa INT,
  eco INT,
  part_name VARCHAR(100),
  eco_name VARCHAR(100),
  package_type VARCHAR(100),
  flash_size INT DEFAULT 0,
  led_number INT DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS c_privilege (
  user_id VARCHAR(100) NOT NULL PRIMARY KEY
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS r_cust_setting (
  ct_setting_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  project_id INT,
  cust_version INT,
  cust_sub_version INT,
  cust_sub2_version INT,
  dsp_tbl_version INT,
  comment_text TEXT,
  param_num INT DEFAULT 0,
  lm_user VARCHAR(100),
  lm_time DATETIME,
  is_active CHAR(1) DEFAULT '',
  setting_type VARCHAR(3),
  display_template_name VARCHAR(200),
  image_version VARCHAR(50)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS r_cust_item (
  ct_item_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ct_setting_id INT,
  seq INT,
  supported VARCHAR(20),
  cust_id VARCHAR(20),
  display_tree VARCHAR(500),
  category VARCHAR(200),
  display_category VARCHAR(200),
  data_type VARCHAR(100),
  display_type VARCHAR(100),
  name_ VARCHAR(200),
  display_name VARCHAR(500),
  width VARCHAR(20),
  default_value TEXT,
  help_ TEXT,
  enum_ TEXT,
  visible_ VARCHAR(20),
  dimension VARCHAR(100),
  unit VARCHAR(100),
  display_description TEXT,
  description_ TEXT,
  max_value VARCHAR(100),
  min_vaule VARCHAR(100),
  group_ VARCHAR(100),
  user_value_l TEXT,
  user_value_r TEXT,
  KEY (ct_setting_id)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS r_common_item (
  common_item_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  project_id INT,
  cust_id VARCHAR(20),
  name_ VARCHAR(200),
  supported VARCHAR(20),
  display_type VARCHAR(100),
  display_name VARCHAR(500),
  display_name_review VARCHAR(500),
  enum_ TEXT,
  unit VARCHAR(100),
  display_category VARCHAR(200),
  display_description TEXT,
  display_description_review TEXT,
  max_value VARCHAR(100),
  min_vaule VARCHAR(100),
  comm_attr VARCHAR(200),
  lm_user VARCHAR(100),
  lm_time DATETIME
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS r_enum_define (
  def_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  enum_name VARCHAR(200),
  sheet_name VARCHAR(200),
  category VARCHAR(200),
  ct_setting_id INT,
  lm_user VARCHAR(100),
  lm_time DATETIME
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS r_enum_define_item (
  def_id INT NOT NULL,
  seq INT NOT NULL,
  key_data INT,
  key_text VARCHAR(500),
  value_data VARCHAR(500),
  KEY (def_id, seq)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS r_cust_cdm_sm (
  ct_setting_id INT NOT NULL,
  ref_ct_setting_id INT NOT NULL,
  ref_setting_type VARCHAR(3)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS r_cust_img_fm (
  ct_setting_id INT NOT NULL,
  img_file_id INT NOT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS r_img_file (
  img_file_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  img_name VARCHAR(100),
  img_data LONGBLOB
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS r_code_image (
  code_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  project_id INT,
  img_name VARCHAR(100),
  image_version VARCHAR(50),
  optional_data TEXT,
  img_data LONGBLOB,
  img_other_data LONGBLOB,
  comment_text TEXT,
  lm_user VARCHAR(100),
  lm_time DATETIME,
  file_name VARCHAR(500)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS r_mapping_info (
  mapping_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ct_setting_id INT,
  project_id INT,
  part_id INT,
  pa INT,
  eco INT,
  pa_name VARCHAR(100),
  eco_name VARCHAR(100),
  cust_data_version VARCHAR(50),
  dsp_param_version VARCHAR(50),
  mcu_version VARCHAR(200),
  dsp_version VARCHAR(200),
  dha_version VARCHAR(200),
  audio_data_version VARCHAR(50),
  mp_data_version VARCHAR(50),
  ha_parameter_version VARCHAR(50),
  time_stamp VARCHAR(20),
  lm_user VARCHAR(100),
  lm_time DATETIME,
  is_active CHAR(1) DEFAULT '',
  xml_filename VARCHAR(500),
  xml_file_id INT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS r_mapping_info_item (
  mapping_item_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  mapping_id INT,
  cust_id VARCHAR(20),
  name_ VARCHAR(200),
  visible_ VARCHAR(20),
  user_value_l TEXT,
  user_value_r TEXT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS r_mapping_info_cm (
  mapping_id INT NOT NULL,
  code_id INT NOT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS r_part_define_invisible (
  pa INT,
  eco INT,
  enum_name VARCHAR(200),
  key_data INT
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS r_xml_file (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  file_name VARCHAR(500),
  file_data LONGBLOB
) DEFAULT CHARSET=utf8mb4;
